using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tile on the board. It shows its picture and background and reports taps to the play scene's
/// touched list.
/// </summary>
public class PokemonBlockController : MonoBehaviour
{
    #region Private fields

    // Câc sprite hiện thị background
    private Sprite _touchedBackgroundSprite;
    private Sprite _normalBackgroundSprite;
    private Sprite _highlightBackgroundSprite;

    // Renderer hiển thị background
    private SpriteRenderer _backgroundSpriteRenderer;
    // Renderer hiển thị tầng dưới background
    private SpriteRenderer _bottomSpriteRenderer;

    // Renderer hiển thị tầng bên phải background
    private SpriteRenderer _rightSpriteRenderer;

    // Biến xem có bị touch hay không
    private bool _isTouchState;

    // Component hiển thị sprite pokemon
    private SpriteRenderer _pokemonSpriteRenderer;

    // Script chứa logic của game
    private PlaySceneController _playSceneController;

    #endregion

    #region Public properties
    public Point Position { get; set; }

    // Static field
    public static bool Freeze;

    #endregion

    #region Context methods
    /// <summary>
    /// The prefab needs a Background child holding Bottom and Right, plus a Pokemon child.
    /// Otherwise FindChild returns null and this throws.
    /// </summary>
    void Awake()
    {
        // Lấy các component
        var background = transform.FindChild("Background").gameObject;
        _backgroundSpriteRenderer = background.GetComponent<SpriteRenderer>();
        _bottomSpriteRenderer = background.transform.FindChild("Bottom").GetComponent<SpriteRenderer>();
        _rightSpriteRenderer = background.transform.FindChild("Right").GetComponent<SpriteRenderer>();

        _pokemonSpriteRenderer = transform.FindChild("Pokemon").GetComponent<SpriteRenderer>();
    }
    // Use this for initialization
    void Start ()
    {
        // Needs one object tagged GameController that carries a PlaySceneController.
        _playSceneController = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlaySceneController>();
    }

    void OnMouseDown()
    {
        // Freeze is static and shared by every block, so only one tap is handled until OnMouseUp
        // clears it.
        if (Freeze) return;

        Freeze = true;
        
        // The first tap adds the block to the touched list and a second tap removes it, so the
        // list holds each block at most once.
        if (!_isTouchState)
            _playSceneController.TouchedPokemon.Add(this);
        else
            _playSceneController.TouchedPokemon.Remove(this);
        
        // The sprite is picked from the state before the toggle below, so these two lines must
        // stay in this order.
        _backgroundSpriteRenderer.sprite = _isTouchState ? _normalBackgroundSprite : _touchedBackgroundSprite;
        _isTouchState = !_isTouchState;

        // Only a newly selected block triggers the pair check. Deselecting does not.
        if (_isTouchState)
            _playSceneController.CheckTouchedPokemon();
    }

    void OnMouseUp()
    {
        Freeze = false;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Set sprite background cho pokemon
    /// </summary>
    /// <param name="folder"></param>
    public void SetBackgroundSprite(string folder)
    {
        // The touched and highlight states load the same "selected" sprite. The folder must hold
        // normal, selected, bottom and right.
        _touchedBackgroundSprite = Resources.Load<Sprite>(folder + "/selected");
        _highlightBackgroundSprite = Resources.Load<Sprite>(folder + "/selected");
        _normalBackgroundSprite = Resources.Load<Sprite>(folder + "/normal");

        _backgroundSpriteRenderer.sprite = _normalBackgroundSprite;
        _bottomSpriteRenderer.sprite = Resources.Load<Sprite>(folder + "/bottom");
        _rightSpriteRenderer.sprite = Resources.Load<Sprite>(folder + "/right");
    }

    /// <summary>
    /// Set order in layer sortingLayer default
    /// </summary>
    /// <param name="order"></param>
    public void SetOrderInLayer(int order)
    {
        // Only the bottom and right edges take this order.
        _rightSpriteRenderer.sortingOrder = order;
        _bottomSpriteRenderer.sortingOrder = order;
    }

    /// <summary>
    /// Reset trạng thái touch
    /// </summary>
    public void ResetPokemonState()
    {
        // The block stays in the touched list; only its look and state reset.
        _backgroundSpriteRenderer.sprite = _normalBackgroundSprite;
        _isTouchState = false;
    }

    /// <summary>
    /// Set sprites cho pokemon
    /// </summary>
    /// <param name="index"></param>
    /// <param name="sprite"></param>
    public void SetPokemon(int index, Sprite sprite)
    {
        _pokemonSpriteRenderer.sprite = sprite;
    }

    public void Move(int deltaX, int deltaY)
    {
        // Shifts by a delta, e.g. (4,2) moved by (-1,0) becomes (3,2).
        Position += new Point(deltaX,deltaY);
    }

    public void HighlightPokemon()
    {
        _backgroundSpriteRenderer.sprite = _highlightBackgroundSprite;
    }

    public void UnhighlightPokemon()
    {
        _backgroundSpriteRenderer.sprite = _normalBackgroundSprite;
    }

    #endregion

}
