/*
 * Runs one match-pairs board in a Unity scene. It fills a grid of species values that has an empty
 * border ring, shows pooled block objects for the inner cells, and clears two tapped blocks when
 * PathFinding.Find returns a non-empty path between their cells. After each match,
 * DestroyMatchedPokemons empties both cells and shifts the remaining blocks by the level's logic
 * type. It then saves and checks whether the board is cleared or has no move left; a stuck board
 * is reshuffled while reborn count lasts, otherwise the game ends. _pokeMap, _zeroCount,
 * _listPokemon and the two object pools are shared state: map values pick block sprites, and each
 * block's Position must name its map cell. Progress goes to a binary save file on matches, pauses
 * and exit, and is read back in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SmartLocalization;

/// <summary>
/// Expects an AudioSource on the same object and a SpriteRenderer on its first child, because
/// CheckBackgroundMusic, NextLevel and LoadGame read them directly.
/// </summary>
public class PlaySceneController : MonoBehaviour
{
    /// <summary>
    /// Hard builds an 11x18 grid and Normal a 9x18 grid in InitMapParameters; the first value is
    /// the default when nothing has been chosen.
    /// </summary>
    public enum GameModeEnum
    {
        Hard = 0,
        Normal
    };

    /// <summary>
    /// File name under Application.persistentDataPath; SaveGame, LoadGame, HasSaveGame and
    /// DeleteSavedGame all build the same path from it.
    /// </summary>
    public const string SaveFileName = "SaveGame.txt";
    /// <summary>
    /// Unscaled cell height and width in world units. Screen positions, tween distances and line
    /// lengths multiply them by _blockScale.
    /// </summary>
    private const float BlockHeight = 1f;
    private const float BlockWidth = 0.795082f;
    /// <summary>
    /// Delay between drawing the connecting line and removing the matched blocks; the line segments
    /// are hidden after the same delay.
    /// </summary>
    private const float MatchedPokemonTimeDelay = 0.1f;
    /// <summary>
    /// Duration of each iTween slide when blocks shift into emptied cells after a match.
    /// </summary>
    private const float PokemonMoveTime = 0.05f;
    /// <summary>
    /// Number of shift behaviours cycled through by level, and also the level whose clear shows the
    /// victory layer in MapCleared.
    /// </summary>
    private const int TotalLogicType = 11;
    public GameObject Pokemon;
    public GameObject ConnectedLine;
    public GameObject FirstStartLayer;
    public GameObject StartLayer;
    public GameObject StartLayerWithContinue;    
    public GameObject GameOverLayer;
    public GameObject CompleteLayer;
    public GameObject VictoryLayer;
    public GameObject PauseLayer;
    public AudioClip BlockPressedClip;
    public AudioClip SuccessfullMatchClip;
    public AudioClip FailMatchClip;

    /// <summary>
    /// Filled from outside this code and consumed two entries at a time by CheckTouchedPokemon,
    /// oldest first.
    /// </summary>
    [HideInInspector]
    public List<PokemonBlockController> TouchedPokemon = new List<PokemonBlockController>();

    private GameModeEnum _currentMode = GameModeEnum.Normal;
    /// <summary>
    /// Grid size including the one-cell empty border on every side. These defaults are replaced by
    /// InitMapParameters or LoadGame before any map is built.
    /// </summary>
    private int _pokeMapWidth = 13;
    private int _pokeMapHeight = 8;
    /// <summary>
    /// Middle columns and rows that the center and border shift modes use as boundaries;
    /// CalculateMapCenterParams recomputes them whenever the size changes.
    /// </summary>
    private int _mapCenterLeft = 6;
    private int _mapCenterRight = 6;
    private int _mapCenterTop = 4;
    private int _mapCenterBottom = 3;
    /// <summary>
    /// Count of distinct values GenerateMap puts on the board, capped at the number of sprites in
    /// ListBackgrounds.
    /// </summary>
    private int _numberOfPokemonSpecies;
    /// <summary>
    /// Sprites for block faces. NextLevel and LoadGame also pick the first child's sprite from this
    /// array by level.
    /// </summary>
    public Sprite[] ListBackgrounds;
    public int LevelTest;
    /// <summary>
    /// Indexed [row, column]. 0 marks an empty cell, and the border ring stays 0 so paths can run
    /// around the outside of the blocks. Any other value v is a species shown with sprite
    /// _listPokemonIndex[v - 1].
    /// </summary>
    private int[,] _pokeMap;
    /// <summary>
    /// Active block controllers currently on the board; FindPokemonController searches it by map
    /// position.
    /// </summary>
    private readonly List<PokemonBlockController> _listPokemon = new List<PokemonBlockController>();
    /// <summary>
    /// Holds the two blocks of the first movable pair found by the latest parameterless
    /// CheckAvailableMap, for use by Suggest.
    /// </summary>
    private readonly List<PokemonBlockController> _suggestPokemon = new List<PokemonBlockController>();
    /// <summary>
    /// Count of empty cells, border included. It starts at the border size and rises by 2 per
    /// match, so it equals width times height exactly when the board is cleared.
    /// </summary>
    private int _zeroCount;
    /// <summary>
    /// World scale applied to every pooled block so the grid fits the screen; it is saved and
    /// restored so a loaded board keeps its layout.
    /// </summary>
    private float _blockScale;
    /// <summary>
    /// Selects the shift behaviour in DestroyMatchedPokemons; 0 matches no case, so level 1 leaves
    /// blocks where they are.
    /// </summary>
    private int _logicType;
    private int _level;
    /// <summary>
    /// Setting the level also derives the logic type as (level - 1) % 11. For example, level 1
    /// gives 0 and level 11 gives 10.
    /// </summary>
    public int Level
    {
        get { return _level; }
        set
        {
            _level = value;
            _logicType = (Level - 1)%TotalLogicType;
        }
    }
    /// <summary>
    /// Maps species value minus one to a sprite index in ListBackgrounds. It is rebuilt by
    /// InitListPokemonIndex and is not part of the save.
    /// </summary>
    private List<int> _listPokemonIndex;
    /// <summary>
    /// Reusable objects: an inactive entry counts as free and is handed out again by
    /// GetConnectedLine or GetPokemon.
    /// </summary>
    private List<GameObject> _connectedLinePool = new List<GameObject>();
    private List<GameObject> _pokemonPool = new List<GameObject>();
    /// <summary>
    /// True while a suggested pair is highlighted; it blocks repeated Suggest calls until
    /// ClearSuggestions resets it.
    /// </summary>
    private bool _isSuggestion;
    private TimeBarController _timeBarController;
    private ScoreAreaController _scoreAreaController;
    private RebornController _rebornController;

    /// <summary>
    /// Resource folder names; one is picked at random per scene start to skin the connecting line
    /// and block backgrounds.
    /// </summary>
    private static readonly List<string> BackgroundFolders = new List<string>
    {
        "Pink",
        "Green",
        "Blue",
        "Yellow"
    };
    private string _backgroundFolder;

    /// <summary>
    /// Caps the frame rate, switches localization to the system language when supported, and loads
    /// settings before CheckBackgroundMusic reads them.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 30;

        print("Total Pokemon sprites:" + ListBackgrounds.Count());

        //Language
        if (LanguageManager.Instance.IsLanguageSupported(LanguageManager.Instance.GetSupportedSystemLanguageCode()))
        {
            LanguageManager.Instance.ChangeLanguage(LanguageManager.Instance.GetSupportedSystemLanguageCode());
        }

        SettingsManager.LoadSetting();
        CheckBackgroundMusic();
    }

    /// <summary>
    /// Picks a skin, then either loads the save or builds a fresh map. It creates the block pool
    /// only after _blockScale and the map size are known, because InitPokemon scales each block by
    /// _blockScale.
    /// </summary>
    private void Start()
    {
        // Setting Level here also resets the logic type before any load may overwrite it.
        Level = 1;
        TouchedPokemon.Clear();

        _backgroundFolder = BackgroundFolders[UnityEngine.Random.Range(0, BackgroundFolders.Count)];
        ConnectedLine.GetComponent<SpriteRenderer>().sprite =
            Resources.Load<Sprite>(_backgroundFolder + "/line");

        GetControllers();

        // LoadGame runs only when a file exists. A failed or rejected load falls through to a
        // fresh board instead of the continue layer.
        if (!(HasSaveGame() && LoadGame()))
        {
            // Fresh path: sizes the grid and fills values, but places no block objects yet; those
            // appear when a later call runs ArrangePokemonBlocks.
            InitMapParameters();
            GenerateMap();
            InitMaxTime();

            _timeBarController.ResetTime();
            Instantiate(StartLayer, new Vector3(0, 0, -6), Quaternion.identity);
            if (SettingsManager.IsFirstGame)
            {
                Instantiate(FirstStartLayer, new Vector3(0, 0, -7), Quaternion.identity);
                SettingsManager.FirstGameDone();
            }
        }
        else
        {
            // A loaded board also has no block objects yet. ResumeGame builds them from the map
            // because _listPokemon is empty.
            Instantiate(StartLayerWithContinue, new Vector3(0, 0, -6), Quaternion.identity);
        }

        // One pooled block per inner cell. For example, the 9x18 grid gives 7 * 16 = 112.
        InitPool((_pokeMapHeight - 2) * (_pokeMapWidth - 2));

        // Needs the species count, which comes either from GenerateMap or from the save, so it
        // must run after the branch above.
        InitListPokemonIndex(_numberOfPokemonSpecies);
        ConfigCameraAndBackground();

        StaticInterop.StopBannerAds();
    }

    /// <summary>
    /// Escape (the back key on mobile) opens the pause layer unless a popup is already shown.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && !IsPopupShow())
        {
            PauseGame();
        }
    }

    /// <summary>
    /// Backgrounding pauses and saves. The extra save covers the case where PauseGame returns early
    /// on Freeze or an open popup; a game that has ended deleted its save and is not written again.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            print("Pause game");
            PauseGame();

            if (HasSaveGame())
                SaveGame();
        }
    }

    /// <summary>
    /// Restarts at level 1 with the current mode, size and sprite mapping. It clears values and
    /// blocks before generating so no old block is left on screen.
    /// </summary>
    public void NewGame()
    {
        ClearMap();
        ClearPokemon();
        GenerateMap();
        ArrangePokemonBlocks();
        ResetLevel();

        _timeBarController.ResetTime();
        _timeBarController.StartTimer();
    }

    /// <summary>
    /// Switching mode can change the grid size and scale. The map is reallocated, pooled blocks are
    /// rescaled, and the sprite mapping and maximum time are rebuilt, because the species count and
    /// cell count change with the size.
    /// </summary>
    public void ChooseGameMode(GameModeEnum gamemode)
    {
        TrackingService.AnalyticLogEvents("GameMode", gamemode == GameModeEnum.Normal ? "Normal" : "Hard", string.Format("{0}x{1}", Screen.width, Screen.height), 1);

        _currentMode = gamemode;

        // The old scale is kept so UpdatePokemonBlockScale can undo it before applying the new
        // one.
        var oldBlockScale = _blockScale;
        InitMapParameters();
        UpdatePokemonBlockScale(_blockScale, oldBlockScale);

        ClearMap();
        ClearPokemon();
        GenerateMap();
        InitListPokemonIndex(_numberOfPokemonSpecies);
        ArrangePokemonBlocks();
        InitMaxTime();
        ResetLevel();

        _timeBarController.ResetTime();
        _timeBarController.StartTimer();
    }
    
    /// <summary>
    /// Divides each pooled block's scale by the old factor, then multiplies by the new one. For
    /// example, 0.8 becomes 1.0 when moving from 0.8 to 1.0. Only pooled blocks are touched; line
    /// segments get their scale in DrawConnectedLine.
    /// </summary>
    private void UpdatePokemonBlockScale(float newBlockScale, float oldBlockScale=1)
    {
        foreach (var pokemon in _pokemonPool)
        {
            pokemon.transform.localScale = new Vector3(pokemon.transform.localScale.x / oldBlockScale, pokemon.transform.localScale.y / oldBlockScale, 1);
        }
        
        foreach (var pokemon in _pokemonPool)
        {
            pokemon.transform.localScale = new Vector3(pokemon.transform.localScale.x * newBlockScale, pokemon.transform.localScale.y * newBlockScale, 1);
        }
    }

    /// <summary>
    /// Acts only once two taps are queued: both are removed from the queue and tested with
    /// PathFinding. A connecting path scores 20 and schedules removal; no path resets both blocks.
    /// A single tap only plays the press sound.
    /// </summary>
    public void CheckTouchedPokemon()
    {
        if (TouchedPokemon.Count > 1)
        {
            var pokemon1 = TouchedPokemon[0];
            TouchedPokemon.RemoveAt(0);
            var pokemon2 = TouchedPokemon[0];
            TouchedPokemon.RemoveAt(0);

            var linePoints = CheckPossibleMove(pokemon1.Position, pokemon2.Position);
            // An empty list from PathFinding means no valid connection.
            if (linePoints.Count > 0)
            {
                DrawConnectedLine(linePoints);
                ClearSuggestions(pokemon1, pokemon2);
                _scoreAreaController.ScoreUp(20);
                // Removal is delayed so the connecting line stays visible for
                // MatchedPokemonTimeDelay seconds first.
                StartCoroutine(DestroyMatchedPokemons(pokemon1, pokemon2, MatchedPokemonTimeDelay));

                if (SettingsManager.SoundEffectSetting)
                {
                    AudioSource.PlayClipAtPoint(SuccessfullMatchClip, Vector3.zero, 0.4f);
                }
            }
            else
            {
                if (SettingsManager.SoundEffectSetting)
                {
                    AudioSource.PlayClipAtPoint(FailMatchClip, Vector3.zero, 1f);
                }

                pokemon1.ResetPokemonState();
                pokemon2.ResetPokemonState();
            }
        }
        else
        {
            if (SettingsManager.SoundEffectSetting)
            {
                AudioSource.PlayClipAtPoint(BlockPressedClip, Vector3.zero, 1f);
            }
        }
    }

    /// <summary>
    /// Looks up the time bar, score area and reborn controllers once; later methods assume each one
    /// exists in the scene.
    /// </summary>
    private void GetControllers()
    {
        _timeBarController = FindObjectOfType<TimeBarController>();
        _scoreAreaController = FindObjectOfType<ScoreAreaController>();
        _rebornController = FindObjectOfType<RebornController>();
    }

    /// <summary>
    /// Waits out the line display, clears both cells, applies the level's shift to the remaining
    /// blocks, saves, and then schedules the end-of-board check. The shift runs after both cells
    /// are 0, so CountSpace sees the freed space.
    /// </summary>
    private IEnumerator DestroyMatchedPokemons(PokemonBlockController first, PokemonBlockController second, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        RemovePokemonFromMap(first);
        RemovePokemonFromMap(second);

        // Keeps the cleared-board test exact: each match frees exactly two cells.
        _zeroCount += 2;

        // Cases 1 and 2 shift the whole inner grid. Cases 9 and 10 also use the matched cells to
        // choose which axis goes first.
        switch (_logicType)
        {
            case 1:
                MoveDown(1, _pokeMapWidth - 2);
                break;
            case 2:
                MoveLeft(1, _pokeMapHeight - 2);
                break;
            case 3:
                MoveToBorderVertically();
                break;
            case 4:
                MoveToBorderHorizontally();
                break;
            case 5:
                MoveToCenterVertically();
                break;
            case 6:
                MoveToCenterHorizontally();
                break;
            case 7:
                LeftGoDownRightGoUp();
                break;
            case 8:
                BottomMoveRightTopGoLeft();
                break;
            case 9:
                MoveToBorderWithAllDirection(first.Position, second.Position);
                break;
            case 10:
                MoveToCenterFromAllDirection(first.Position, second.Position);
                break;
        }

        // Saved before the delayed check, so a board left stuck still has a file that the check
        // may reshuffle and save again.
        SaveGame();

        // The short wait lets the shift tweens start before availability is recomputed.
        StartCoroutine(CheckMapClearedOrCantMove(0.15f));
    }    

    /// <summary>
    /// Drops the block from the active list, deactivates it through the coroutine so the pool can
    /// reuse it, and zeroes its map cell.
    /// </summary>
    private void RemovePokemonFromMap(PokemonBlockController pokemon)
    {
        _listPokemon.Remove(pokemon);
        StartCoroutine(HideObject(pokemon.gameObject, 0f));

        _pokeMap[pokemon.Position.X, pokemon.Position.Y] = 0;
        pokemon.ResetPokemonState();
    }

    /// <summary>
    /// A full count of empty cells means the board is cleared. Otherwise, with no movable pair
    /// left, one reborn is spent on a reshuffle of values and blocks; at zero reborns the game
    /// ends.
    /// </summary>
    private IEnumerator CheckMapClearedOrCantMove(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (_zeroCount == _pokeMapWidth*_pokeMapHeight)
        {
            MapCleared();
        }
        else
        {
            if (!CheckAvailableMap())
            {
                if (_rebornController.RebornCount > 0)
                {
                    _rebornController.RebornCount--;

                    RearrangeMap();
                    RearrangePokemon();
                    SaveGame();
                }
                else
                {
                    GameOver();
                }
            }
        }
    }

    private void MapCleared()
    {
        if (!IsPopupShow())
        {
            _timeBarController.StopTimer();

            // Level 11 is the last. Its win shows the victory layer and deletes the save, so the next
            // launch starts fresh.
            if (Level == TotalLogicType)
            {
                ShowVictoryLayer();
                DeleteSavedGame();
            }
            else
            {
                ShowWinLayer();
                SaveGame();
            }

            // Logs the cleared level and play time from the time bar.
            TrackingService.AnalyticLogEvents("GameData", "PassLevel", string.Format("Level {0}", _level), 1);
            TrackingService.AnalyticLogEvents("GameData", "PassLevelTime", string.Format("Level {0}", _level),
                _timeBarController.GetPlayTime());

            StaticInterop.ShowBannerAds();
            StaticInterop.ShowPopupAds();
        }
    }

    /// <summary>
    /// Shows the level-complete popup at depth -5 with level, score and remaining time.
    /// </summary>
    private void ShowWinLayer()
    {
        var winLayer = Instantiate(CompleteLayer, new Vector3(0, 0, -5), Quaternion.identity) as GameObject;
        if (winLayer != null)
        {
            var layer = winLayer.GetComponent<CompletedLevelLayerController>();
            layer.SetInfo(_level, _scoreAreaController.Score, _timeBarController.GetTime());
        }
    }

    private void ShowVictoryLayer()
    {
        var victoryLayer = Instantiate(VictoryLayer, new Vector3(0, 0, -5), Quaternion.identity) as GameObject;
        if (victoryLayer != null)
        {
            var layer = victoryLayer.GetComponent<VictoryLayerController>();
            layer.SetInfo(_scoreAreaController.Score, _timeBarController.GetTime());
        }
    }

    /// <summary>
    /// Picks distinct random sprite indices by retrying duplicates. It needs numberOfPokemonSpecies
    /// no larger than the sprite count, or the loop cannot finish; GenerateMap enforces that cap.
    /// </summary>
    private void InitListPokemonIndex(int numberOfPokemonSpecies)
    {
        print("InitListPokemonIndex: " + numberOfPokemonSpecies);
        _listPokemonIndex = new List<int>();

        for (int i = 0; i < numberOfPokemonSpecies; i++)
        {
            var index = UnityEngine.Random.Range(0, ListBackgrounds.Count());
            if (_listPokemonIndex.Contains(index))
            {
                i--;
                continue;
            }

            _listPokemonIndex.Add(index);
        }
    }

    /// <summary>
    /// Places a pooled block on every non-empty inner cell, with map row mapped to screen Y and
    /// column to screen X. It then refreshes the suggestion pair and lets input through again.
    /// Blocks already in _listPokemon are not removed here, so callers clear them first.
    /// </summary>
    public void ArrangePokemonBlocks()
    {
        for (int i = 1; i < _pokeMapHeight - 1; i++)
        {
            for (int j = 1; j < _pokeMapWidth - 1; j++)
            {
                if (_pokeMap[i, j] == 0)
                {
                    continue;
                }
                GameObject poke =
                    GetPokemon();
                poke.transform.position = new Vector3(ConvertMapToScreenX(j),
                    ConvertMapToScreenY(i), -2);

                var pokemonController = poke.GetComponent<PokemonBlockController>();
                // Species values start at 1, so value v uses slot v - 1.
                var spriteIndex = _listPokemonIndex[_pokeMap[i, j]-1];
                pokemonController.SetPokemon(spriteIndex, ListBackgrounds[spriteIndex]);
                pokemonController.Position = new Point(i, j);
                // Gives each cell a distinct sort order that is higher for lower row indices. For
                // example, on 9x18 row 1 column 1 gets 8 * 18 + 0 = 144, and row 7 column 16 gets
                // 2 * 18 + 15 = 51.
                var order = (_pokeMapHeight - i)*_pokeMapWidth + j-1;
                pokemonController.SetOrderInLayer(order);

                _listPokemon.Add(pokemonController);
            }
        }

        // Called for its side effect of filling _suggestPokemon; the result is ignored.
        CheckAvailableMap();
        PokemonBlockController.Freeze = false;
    }

    /// <summary>
    /// Sets the grid size for the current mode and picks the largest block scale that fits both
    /// screen width and a share of screen height. It then reallocates an empty map and recomputes
    /// the center lines.
    /// </summary>
    private void InitMapParameters()
    {
        float height = ScreenUtility.GetHeight();
        float width = ScreenUtility.GetWidth();

        float rawBlockRow = width/BlockWidth;

        print(string.Format("Init map: heigh: {0} - width: {1} - raw width: {2}", height, width, rawBlockRow));
        if (_currentMode == GameModeEnum.Normal)
        {
            _pokeMapHeight = 9;
            _pokeMapWidth = 18;

            // Normal mode: width over 17 cell widths against 80% of height over 7 rows. The
            // smaller ratio wins, so the grid never overflows either axis.
            var scale1 = width/(17*BlockWidth);
            var scale2 = (height*0.80f)/((_pokeMapHeight- 2)*BlockHeight);

            _blockScale = Math.Min(scale1, scale2);
            print(string.Format("scale {0} vs {1}", scale1, scale2));
        }
        else
        {
            _pokeMapHeight = 11;
            _pokeMapWidth = 18;

            var scale1 = width / (16*BlockWidth);
            var scale2 = (height * 0.85f) / ((_pokeMapHeight - 2) * BlockHeight);

            _blockScale = Math.Min(scale1, scale2);
        }

        _pokeMap = new int[_pokeMapHeight, _pokeMapWidth];
        CalculateMapCenterParams();
        ClearMap();

        Debug.Log(string.Format("Map size: {0} - {1}", _pokeMapHeight, _pokeMapWidth));
    }

    /// <summary>
    /// On an odd height the middle row and the row above it become bottom and top. For example,
    /// height 9 gives 4 and 5, and height 11 gives 5 and 6. On an even width the two middle columns
    /// are used, so width 18 gives 8 and 9.
    /// </summary>
    private void CalculateMapCenterParams()
    {
        if (_pokeMapHeight%2==0)
        {
            _mapCenterBottom = _pokeMapHeight/2 - 1;
        }
        else
        {
            _mapCenterBottom = (_pokeMapHeight - 1)/2;
        }
        _mapCenterTop = _mapCenterBottom + 1;

        if (_pokeMapWidth%2==0)
        {
            _mapCenterLeft = _pokeMapWidth/2 - 1;
        }
        else
        {
            _mapCenterLeft = (_pokeMapWidth - 1)/2;
        }

        _mapCenterRight = _mapCenterLeft + 1;
    }

    /// <summary>
    /// Zeroes every cell, border included.
    /// </summary>
    private void ClearMap()
    {
        for (int i = 0; i < _pokeMapHeight; i++)
        {
            for (int j = 0; j < _pokeMapWidth; j++)
            {
                _pokeMap[i, j] = 0;
            }
        }
    }

    /// <summary>
    /// Writes the full board state with BinaryFormatter, replacing any earlier file. Negative
    /// reborn or time values are not written. A level-1 board where nothing has been removed yet is
    /// skipped, so an untouched new game leaves no save behind.
    /// </summary>
    public void SaveGame()
    {
        if (_rebornController.RebornCount < 0 || _timeBarController.GetTime() < 0)
            return;

        // The empty count equals the border size only before the first match of a freshly
        // generated board.
        if (_zeroCount == (_pokeMapHeight + _pokeMapWidth - 2)*2 && Level == 1)
        {
            return;
        }

        string destination = PathUtility.Combine(Application.persistentDataPath, SaveFileName);

        SaveGameState saveGameState = new SaveGameState
        {
            Level = Level,
            Map = _pokeMap,
            MapHeight = _pokeMapHeight,
            MapWidth = _pokeMapWidth,
            BlockScale = _blockScale,
            NumberOfPokemonSpecies = _numberOfPokemonSpecies,
            RebornCount = _rebornController.RebornCount,
            Score = _scoreAreaController.Score,
            Time = _timeBarController.GetTime(),
            ZeroCount = _zeroCount,
        };

        BinaryFormatter binary = new BinaryFormatter();
        // FileMode.Create truncates an existing file, so each save fully replaces the last.
        using (FileStream fileStream = new FileStream(destination, FileMode.Create))
        {
            binary.Serialize(fileStream, saveGameState);
        }

        print("Save game");
    }

    /// <summary>
    /// Restores the board from the save file and returns whether play can continue. Any exception
    /// during reading gives false, and a remaining time of 0 or less is rejected. A saved board
    /// that was already cleared is advanced to the next level and regenerated here.
    /// </summary>
    public bool LoadGame()
    {
        string destination = PathUtility.Combine(Application.persistentDataPath, SaveFileName);

        if (File.Exists(destination))
        {
            try
            {
                using (FileStream fileStream = File.Open(destination, FileMode.Open))
                {
                    BinaryFormatter binary = new BinaryFormatter();
                    // The binder limits deserialization to the two types the save contains;
                    // anything else throws and is caught below.
                    binary.Binder = new SaveGameBinder();
                    SaveGameState saveGameState = binary.Deserialize(fileStream) as SaveGameState;
                    if (saveGameState == null)
                    {
                        return false;
                    }

                    if (saveGameState.Time <= 0)
                    {
                        return false;
                    }

                    // The loaded array is cloned, so the game never shares the deserialized
                    // instance.
                    _pokeMap = (int[,])saveGameState.Map.Clone();
                    _pokeMapHeight = saveGameState.MapHeight;
                    _pokeMapWidth = saveGameState.MapWidth;
                    CalculateMapCenterParams();
                    _blockScale = saveGameState.BlockScale;
                    _numberOfPokemonSpecies = saveGameState.NumberOfPokemonSpecies;
                    _zeroCount = saveGameState.ZeroCount;

                    Level = saveGameState.Level;
                    GameObject.Find("Level").GetComponent<TextMesh>().text = "Level " + Level;

                    // The maximum time depends on the restored size, so it is set before the saved
                    // remaining time.
                    InitMaxTime();
                    _timeBarController.SetTime(saveGameState.Time);
                    _rebornController.RebornCount = saveGameState.RebornCount;
                    _scoreAreaController.Score = saveGameState.Score;

                    // Mirrors NextLevel but places no blocks and starts no timer; ResumeGame later
                    // builds the blocks.
                    if (_zeroCount == _pokeMapHeight * _pokeMapWidth)
                    {
                        Level++;
                        GameObject.Find("Level").GetComponent<TextMesh>().text = "Level " + Level;
                        _rebornController.RebornCount++;

                        transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ListBackgrounds[Level %ListBackgrounds.Count()];
                        GenerateMap();
                        _timeBarController.ResetTime();
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Used by LoadGame: a type name equal to the full name of SaveGameState or of int[,] maps to
    /// that type, and every other name raises SerializationException.
    /// </summary>
    private sealed class SaveGameBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(SaveGameState).FullName)
            {
                return typeof(SaveGameState);
            }
            if (typeName == typeof(int[,]).FullName)
            {
                return typeof(int[,]);
            }
            throw new SerializationException("Unexpected type in save game: " + typeName);
        }
    }

    /// <summary>
    /// Only checks that the file exists; the content is validated by LoadGame.
    /// </summary>
    public bool HasSaveGame()
    {
        string destination = PathUtility.Combine(Application.persistentDataPath, SaveFileName);
        return File.Exists(destination);
    }

    /// <summary>
    /// Called when the game ends or the final level is won, so the next launch starts fresh.
    /// </summary>
    private void DeleteSavedGame()
    {
        string destination = PathUtility.Combine(Application.persistentDataPath, SaveFileName);
        if (File.Exists(destination))
        {
            File.Delete(destination);
        }
    }

    /// <summary>
    /// Fills the inner cells with species values so that each value appears an even number of
    /// times, which lets every block be paired. The fill is retried by shuffling until at least one
    /// move exists, and then adjacent equal pairs are limited.
    /// </summary>
    public void GenerateMap()
    {
        int pokemonNumber = (_pokeMapHeight - 2)*(_pokeMapWidth - 2);
        // Resets the empty count to the border cells only. For example, 9x18 gives (9 + 18 - 2) *
        // 2 = 50 = 162 - 112.
        _zeroCount = (_pokeMapHeight + _pokeMapWidth - 2)*2;

        // For 112 cells this gives 29 species, capped by the sprite count.
        _numberOfPokemonSpecies = pokemonNumber/4 + 1;
        if (_numberOfPokemonSpecies > ListBackgrounds.Count())
        {
            _numberOfPokemonSpecies = ListBackgrounds.Count();
        }

        print(string.Format("number of Pokemon species: {0}", _numberOfPokemonSpecies));

        // Traced for 112 cells and 29 species: step = (56 / 29) * 2 = 2 copies of each species (58
        // values), and netColumnBound = (56 % 29) * 2 = 54 adds one more pair to species 1 through
        // 27. That totals 112.
        int netColumnBound = (pokemonNumber/2)%_numberOfPokemonSpecies*2;
        int step = (pokemonNumber/2)/_numberOfPokemonSpecies*2;

        List<int> generator = new List<int>();

        for (int key = 1; key <= _numberOfPokemonSpecies; key++)
        {
            for (int i = 0; i < step; i++)
            {
                generator.Add(key);
            }
        }

        for (int i = 0; i < netColumnBound; i += 2)
        {
            generator.Add(i/2 + 1);
            generator.Add(i/2 + 1);
        }
        List<Point> listPosition =new List<Point>(); 
        for (int x = 1; x < _pokeMapHeight - 1; x++)
        {
            for (int y = 1; y < _pokeMapWidth - 1; y++)
            {
                // Draws the remaining values without replacement, so the board uses every
                // generated value exactly once.
                int index = UnityEngine.Random.Range(0, generator.Count);

                _pokeMap[x, y] = generator[index];
                generator.RemoveAt(index);
                listPosition.Add(new Point(x,y));
            }
        }

        if (!CheckAvailableMap(listPosition))
        {
            RearrangeMap();
        }
        // The limit is 3% of inner cells rounded up. For example, 112 cells give 4 adjacent pairs.
        LimitNeighborPaired(Mathf.CeilToInt((_pokeMapHeight - 2)*(_pokeMapWidth - 2)*3.0f/100));
    }

    /// <summary>
    /// While more than limit adjacent equal pairs exist, it swaps the first cell of each extra pair
    /// with a random inner cell and recounts. The swaps only move values around, so the count of
    /// each species is unchanged.
    /// </summary>
    private void LimitNeighborPaired(int limit)
    {
        print("LimitNeighborPaired " + limit);
        var list=CountNeighborPaired();
        print("CountNeighborPaired " + list.Count/2);
        if (list.Count > limit*2)
        {
            for (int i = limit*2; i < list.Count; i+=2)
            {
                var firstX = UnityEngine.Random.Range(1, _pokeMapHeight - 2);
                var firstY = UnityEngine.Random.Range(1, _pokeMapWidth - 2);

                SwapValue(list[i], new Point(firstX, firstY));
            }
            LimitNeighborPaired(limit);
        }
    }

    /// <summary>
    /// Returns cell pairs, flattened two entries per pair, where a cell equals its lower-row or
    /// next-column neighbour. A cell already listed is skipped as a start so it is not counted
    /// again from its own side.
    /// </summary>
    private List<Point> CountNeighborPaired()
    {
        var list=new List<Point>();
        for (int i = 1; i < _pokeMapHeight-1; i++)
        {
            for (int j = 1; j < _pokeMapWidth-1; j++)
            {
                var first = new Point(i, j);
                if (list.Contains(first))
                {
                    continue;
                }
                if (_pokeMap[i, j] == _pokeMap[i + 1, j])
                {
                    list.Add(first);
                    list.Add(new Point(i + 1, j));
                }
                if (_pokeMap[i, j] == _pokeMap[i, j+1])
                {
                    list.Add(first);
                    list.Add(new Point(i, j+1));
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Exchanges two map values only; no block object is moved, so it is meant for use before
    /// blocks are placed.
    /// </summary>
    private void SwapValue(Point p1, Point p2)
    {
        var value = _pokeMap[p1.X, p1.Y];
        _pokeMap[p1.X, p1.Y] = _pokeMap[p2.X, p2.Y];
        _pokeMap[p2.X, p2.Y] = value;
    }

    /// <summary>
    /// Shuffles the existing non-zero values among the currently occupied cells, repeating until a
    /// move exists. Empty cells stay empty and each species keeps its count.
    /// </summary>
    public void RearrangeMap()
    {
        List<int> listGenerator=new List<int>();
        List<Point> listPosition=new List<Point>(); 

        for (int i = 1; i < _pokeMapHeight - 1; i++)
        {
            for (int j = 1; j < _pokeMapWidth - 1; j++)
            {
                if (_pokeMap[i, j] == 0)
                {
                    continue;
                }

                listGenerator.Add(_pokeMap[i, j]);
                listPosition.Add(new Point(i, j));
            }
        }
        print("Rearrange map: " + listGenerator.Count);
        foreach (var position in listPosition)
        {
            int index = UnityEngine.Random.Range(0, listGenerator.Count);

            _pokeMap[position.X, position.Y] = listGenerator[index];
            listGenerator.RemoveAt(index);
        }

        if (!CheckAvailableMap(listPosition))
        {
            RearrangeMap();
        }
    }

    /// <summary>
    /// Rebuilds the block objects after the map values changed.
    /// </summary>
    public void RearrangePokemon()
    {
        ClearPokemon();
        ArrangePokemonBlocks();
    }

    /// <summary>
    /// Deactivates every active block, which returns it to the pool, and empties the active list.
    /// </summary>
    public void ClearPokemon()
    {
        foreach (var pokemon in _listPokemon)
        {
            pokemon.gameObject.SetActive(false);
        }
        _listPokemon.Clear();
    }

    /// <summary>
    /// The maximum time scales with the number of inner cells.
    /// </summary>
    private void InitMaxTime()
    {
        int length = (_pokeMapHeight - 2)*(_pokeMapWidth - 2);
        _timeBarController.SetMaxTime(length);
    }

    /// <summary>
    /// Music plays only when both the music setting and the game-music switch are on.
    /// </summary>
    public void CheckBackgroundMusic()
    {
        var audioSource = transform.GetComponent<AudioSource>();
        if (SettingsManager.BackgroundMusicSetting && SettingsManager.EnableGameMusic)
        {
            audioSource.Play();
        }
        else
        {
            audioSource.Stop();
        }
    }

    public void ResetTimer()
    {
        _timeBarController.ResetTime();
        _timeBarController.StartTimer();
    }

    /// <summary>
    /// Advances one level, which also changes the shift behaviour. It grants one extra reborn,
    /// changes the background, and builds and shows a new board with a fresh timer.
    /// </summary>
    public void NextLevel()
    {
        Level++;
        GameObject.Find("Level").GetComponent<TextMesh>().text = "Level " + Level;
        _rebornController.RebornCount++;

        transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ListBackgrounds[Level %ListBackgrounds.Count()];
        GenerateMap();
        ArrangePokemonBlocks();
        ResetTimer();
    }

    /// <summary>
    /// Sets level 1 and 10 reborns and zeroes the score, without touching the board.
    /// </summary>
    public void ResetLevel()
    {
        Level = 1;
        GameObject.Find("Level").GetComponent<TextMesh>().text = "Level " + Level;
        _rebornController.RebornCount = 10;
        _scoreAreaController.ResetScore();
    }

    /// <summary>
    /// Does nothing while input is frozen or a popup is open. Otherwise it hides all blocks so the
    /// board cannot be read during pause, stops the timer, shows the pause layer and saves.
    /// </summary>
    public void PauseGame()
    {
        if (PokemonBlockController.Freeze || IsPopupShow())
        {
            return;
        }

        StaticInterop.ShowBannerAds();

        PokemonBlockController.Freeze = true;
        foreach (var poke in _listPokemon)
        {
            poke.gameObject.SetActive(false);
        }
        _timeBarController.StopTimer();

        Instantiate(PauseLayer, new Vector3(0, 0, -4), Quaternion.identity);

        SaveGame();
    }

    /// <summary>
    /// Shows the hidden blocks, or builds them when none exist, as after a load. A board with no
    /// move is reshuffled here without spending a reborn.
    /// </summary>
    public void ResumeGame()
    {
        StaticInterop.StopBannerAds();

        PokemonBlockController.Freeze = false;
        if (_listPokemon.Count > 0)
        {
            ActiveAllPokemon();
        }
        else
        {
            ArrangePokemonBlocks();
        }

        if (!CheckAvailableMap())
        {
            RearrangeMap();
            RearrangePokemon();
            SaveGame();
        }

        _timeBarController.ResumeTimer();
    }

    public void ActiveAllPokemon()
    {
        foreach (var poke in _listPokemon)
        {
            poke.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A board with no cells left goes to the next level; anything else resumes.
    /// </summary>
    public void ContinueGame()
    {
        if (_zeroCount == _pokeMapWidth*_pokeMapHeight)
        {
            NextLevel();
        }
        else
        {
            ResumeGame();
        }
    }
    
    /// <summary>
    /// Delegates to PathFinding with the current map and size; the rule for a valid path lies
    /// there.
    /// </summary>
    private List<Point> CheckPossibleMove(Point poke1, Point poke2)
    {
        return PathFinding.Find(_pokeMap, _pokeMapHeight, _pokeMapWidth, poke1, poke2);
    }

    /// <summary>
    /// Tries every pair of active blocks and stops at the first pair with a path, recording it for
    /// Suggest. The list is cleared first, so no move leaves no stale suggestion.
    /// </summary>
    private bool CheckAvailableMap()
    {
        _suggestPokemon.Clear();

        for (int i = 0; i < _listPokemon.Count; i++)
        {
            for (int j = i + 1; j < _listPokemon.Count; j++)
            {
                var line = CheckPossibleMove(_listPokemon[i].Position, _listPokemon[j].Position);
                if (line.Count > 0)
                {
                    _suggestPokemon.Add(_listPokemon[i]);
                    _suggestPokemon.Add(_listPokemon[j]);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same search over map positions instead of block objects, for use before blocks exist.
    /// </summary>
    private bool CheckAvailableMap(List<Point> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            for (int j = i + 1; j < list.Count; j++)
            {
                var line = CheckPossibleMove(list[i], list[j]);
                if (line.Any())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Merges consecutive path points that lie on one straight run, then draws one pooled sprite
    /// per remaining segment. Segments that touch the border are nudged and shortened. Every
    /// segment is hidden after MatchedPokemonTimeDelay.
    /// </summary>
    private void DrawConnectedLine(List<Point> linePoints)
    {
        // Traced for (0,1), (0,2), (0,3), (1,3): the flag starts true because X is equal. (0,3)
        // keeps X, so (0,2) is dropped. (1,3) changes X, so the flag flips and the point is kept,
        // leaving (0,1), (0,3), (1,3).
        List<Point> deleteDuplicationPoint = new List<Point>() {linePoints[0], linePoints[1]};
        bool isVerticalStraight = linePoints[0].X == linePoints[1].X;
        for (int i = 2; i < linePoints.Count; i++)
        {
            if ((isVerticalStraight && linePoints[i].X == linePoints[i - 1].X) ||
                (!isVerticalStraight && linePoints[i].Y == linePoints[i - 1].Y))
                deleteDuplicationPoint.RemoveAt(deleteDuplicationPoint.Count - 1);
            else
                isVerticalStraight = !isVerticalStraight;
            deleteDuplicationPoint.Add(linePoints[i]);
        }

        for (int i = 0; i < deleteDuplicationPoint.Count - 1; i++)
        {
            var line = GetConnectedLine();
            line.transform.position = new Vector3(ConvertMapToScreenX(deleteDuplicationPoint[i].Y),
                ConvertMapToScreenY(deleteDuplicationPoint[i].X), -5);
            // Border row and column segments are pulled inward by a fraction of a block so the
            // line stays near the grid.
            if (deleteDuplicationPoint[i].X == 0)
            {
                line.transform.position = new Vector3(line.transform.position.x,
                    line.transform.position.y + _blockScale / 4, line.transform.position.z);
            }
            if (deleteDuplicationPoint[i].X == _pokeMapHeight - 1)
            {
                line.transform.position = new Vector3(line.transform.position.x,
                    line.transform.position.y - _blockScale / 4, line.transform.position.z);
            }
            if (deleteDuplicationPoint[i].Y == 0)
            {
                line.transform.position = new Vector3(line.transform.position.x + _blockScale / 8,
                    line.transform.position.y, line.transform.position.z);
            }
            if (deleteDuplicationPoint[i].Y == _pokeMapWidth - 1)
            {
                line.transform.position = new Vector3(line.transform.position.x - _blockScale / 8,
                    line.transform.position.y, line.transform.position.z);
            }

            // Different rows mean the segment runs along screen Y; its length is the row
            // difference in block heights, and it is rotated plus or minus 90 degrees depending on
            // direction.
            if (deleteDuplicationPoint[i].X != deleteDuplicationPoint[i + 1].X) //draw vertical line
            {
                float scaleDegree =
                    Mathf.Abs(deleteDuplicationPoint[i].X - deleteDuplicationPoint[i + 1].X);
                if (deleteDuplicationPoint[i].X == 0 || deleteDuplicationPoint[i].X == _pokeMapHeight - 1 ||
                    deleteDuplicationPoint[i + 1].X == 0 || deleteDuplicationPoint[i + 1].X == _pokeMapHeight - 1)
                {
                    scaleDegree -= 0.25f;
                }
                line.transform.localScale = new Vector3(_blockScale * scaleDegree, line.transform.localScale.y,
                    line.transform.localScale.z);
                line.transform.eulerAngles = deleteDuplicationPoint[i].X < deleteDuplicationPoint[i + 1].X
                    ? new Vector3(0, 0, 90)
                    : new Vector3(0, 0, -90);
            }
            else //draw horizontal line
            {
                var scaleDegree =
                    Mathf.Abs(deleteDuplicationPoint[i].Y - deleteDuplicationPoint[i + 1].Y)*BlockWidth;
                if (deleteDuplicationPoint[i].Y == 0 || deleteDuplicationPoint[i].Y == _pokeMapWidth - 1 ||
                    deleteDuplicationPoint[i + 1].Y == 0 || deleteDuplicationPoint[i + 1].Y == _pokeMapWidth - 1)
                {
                    scaleDegree -= 0.125f;
                }
                // Going toward a lower column flips the sprite 180 degrees about Y instead of
                // using a negative scale.
                line.transform.eulerAngles = deleteDuplicationPoint[i].Y > deleteDuplicationPoint[i + 1].Y
                    ? new Vector3(0, 180, 0)
                    : new Vector3(0, 0, 0);
                line.transform.localScale = new Vector3(_blockScale * scaleDegree, line.transform.localScale.y,
                    line.transform.localScale.z);
            }
            StartCoroutine(HideObject(line, MatchedPokemonTimeDelay));
        }
    }

    /// <summary>
    /// Deactivation is what returns a block or line to its pool.
    /// </summary>
    private IEnumerator HideObject(GameObject go, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        go.SetActive(false);
    }

    /// <summary>
    /// Slides each block in rows bot to top leftward into the empty run before it, stopping at
    /// column 1. Columns are scanned from 2 rightward, so blocks nearer the target side settle
    /// first and those behind fill in after them. The map is updated before the block is found by
    /// its old coordinates.
    /// </summary>
    private void MoveLeft(int bot, int top)
    {
        bot = Mathf.Max(bot, 1);
        top = Mathf.Min(top, _pokeMapHeight - 2);

        for (int i = bot; i <= top; i++)
        {
            for (int j = 2; j < _pokeMapWidth - 1; j++)
            {
                if (_pokeMap[i, j] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(i, j), Direction.Left);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[i, j + whitespaceDegree] = _pokeMap[i, j];
                        _pokeMap[i, j] = 0;

                        var pokemon = FindPokemonController(i, j);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("x", whitespaceDegree*BlockWidth*_blockScale, "time", PokemonMoveTime,
                                    "easetype", "linear"));
                            pokemon.Move(0, whitespaceDegree);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rightward counterpart scanning columns from width-3 down to 1, stopping at column width-2.
    /// The rightmost inner column is skipped because it cannot move right.
    /// </summary>
    private void MoveRight(int bot, int top)
    {
        bot = Mathf.Max(bot, 1);
        top = Mathf.Min(top, _pokeMapHeight - 2);
        for (int i = bot; i <= top; i++)
        {
            for (int j = _pokeMapWidth - 3; j > 0; j--)
            {
                if (_pokeMap[i, j] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(i, j), Direction.Right);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[i, j + whitespaceDegree] = _pokeMap[i, j];
                        _pokeMap[i, j] = 0;

                        var pokemon = FindPokemonController(i, j);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("x", whitespaceDegree*BlockWidth*_blockScale, "time", PokemonMoveTime,
                                    "easetype", "linear"));
                            pokemon.Move(0, whitespaceDegree);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves blocks in the given columns toward higher row indices, scanning from row height-2
    /// downward so the rows ahead settle first.
    /// </summary>
    private void MoveUp(int left, int right)
    {
        left = Mathf.Max(1, left);
        right = Mathf.Min(right, _pokeMapWidth - 2);
        for (int i = left; i <= right; i++)
        {
            for (int j = _pokeMapHeight - 2; j > 0; j--)
            {
                if (_pokeMap[j, i] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(j, i), Direction.Up);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[j + whitespaceDegree, i] = _pokeMap[j, i];
                        _pokeMap[j, i] = 0;

                        var pokemon = FindPokemonController(j, i);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("y", whitespaceDegree*BlockHeight*_blockScale, "time", PokemonMoveTime, "easetype",
                                    "linear"));
                            pokemon.Move(whitespaceDegree, 0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves blocks in the given columns toward row 1, scanning upward from row 1 so each block
    /// lands on already settled ones.
    /// </summary>
    private void MoveDown(int left, int right)
    {
        left = Mathf.Max(1, left);
        right = Mathf.Min(right, _pokeMapWidth - 2);

        for (int i = left; i <= right; i++)
        {
            for (int j = 1; j < _pokeMapHeight - 1; j++)
            {
                if (_pokeMap[j, i] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(j, i), Direction.Down);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[j + whitespaceDegree, i] = _pokeMap[j, i];
                        _pokeMap[j, i] = 0;

                        var pokemon = FindPokemonController(j, i);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("y", whitespaceDegree*BlockHeight*_blockScale, "time", PokemonMoveTime, "easetype",
                                    "linear"));
                            pokemon.Move(whitespaceDegree, 0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per row, packs the left half rightward up to _mapCenterLeft and the right half leftward down
    /// to _mapCenterRight. Each half is scanned from its center outward. The center columns
    /// themselves have no room and are not scanned.
    /// </summary>
    private void MoveToCenterHorizontally()
    {
        for (int i = 1; i < _pokeMapHeight - 1; i++)
        {
            for (int j = _mapCenterLeft - 1; j > 0; j--)
            {
                if (_pokeMap[i, j] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(i, j), Direction.HorizontalCenter);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[i, j + whitespaceDegree] = _pokeMap[i, j];
                        _pokeMap[i, j] = 0;

                        var pokemon = FindPokemonController(i, j);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("x", whitespaceDegree*BlockWidth*_blockScale, "time", PokemonMoveTime,
                                    "easetype", "linear"));
                            pokemon.Move(0, whitespaceDegree);
                        }
                    }
                }
            }

            for (int j = _mapCenterRight + 1; j < _pokeMapWidth - 1; j++)
            {
                if (_pokeMap[i, j] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(i, j), Direction.HorizontalCenter);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[i, j + whitespaceDegree] = _pokeMap[i, j];
                        _pokeMap[i, j] = 0;

                        var pokemon = FindPokemonController(i, j);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("x", whitespaceDegree*BlockWidth*_blockScale, "time", PokemonMoveTime,
                                    "easetype", "linear"));
                            pokemon.Move(0, whitespaceDegree);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per column, packs rows below _mapCenterBottom upward to it and rows above _mapCenterTop
    /// downward to it, scanning from the center outward.
    /// </summary>
    private void MoveToCenterVertically()
    {
        for (int i = 1; i < _pokeMapWidth - 1; i++)
        {
            for (int j = _mapCenterBottom - 1; j > 0; j--)
            {
                if (_pokeMap[j, i] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(j, i), Direction.VerticalCenter);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[j + whitespaceDegree, i] = _pokeMap[j, i];
                        _pokeMap[j, i] = 0;

                        var pokemon = FindPokemonController(j, i);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("y", whitespaceDegree*BlockHeight*_blockScale, "time", PokemonMoveTime, "easetype",
                                    "linear"));
                            pokemon.Move(whitespaceDegree, 0);
                        }
                    }
                }
            }

            for (int j = _mapCenterTop + 1; j < _pokeMapHeight - 1; j++)
            {
                if (_pokeMap[j, i] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(j, i), Direction.VerticalCenter);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[j + whitespaceDegree, i] = _pokeMap[j, i];
                        _pokeMap[j, i] = 0;

                        var pokemon = FindPokemonController(j, i);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("y", whitespaceDegree*BlockHeight*_blockScale, "time", PokemonMoveTime, "easetype",
                                    "linear"));
                            pokemon.Move(whitespaceDegree, 0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per row, packs columns 2 to _mapCenterLeft toward column 1 and columns _mapCenterRight to
    /// width-2 toward width-2, scanning from each border inward.
    /// </summary>
    private void MoveToBorderHorizontally()
    {
        for (int i = 1; i < _pokeMapHeight - 1; i++)
        {
            for (int j = 2; j <= _mapCenterLeft; j++)
            {
                if (_pokeMap[i, j] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(i, j), Direction.Left);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[i, j + whitespaceDegree] = _pokeMap[i, j];
                        _pokeMap[i, j] = 0;

                        var pokemon = FindPokemonController(i, j);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("x", whitespaceDegree*BlockWidth*_blockScale, "time", PokemonMoveTime,
                                    "easetype", "linear"));
                            pokemon.Move(0, whitespaceDegree);
                        }
                    }
                }
            }
            for (int j = _pokeMapWidth - 2; j >= _mapCenterRight; j--)
            {
                if (_pokeMap[i, j] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(i, j), Direction.Right);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[i, j + whitespaceDegree] = _pokeMap[i, j];
                        _pokeMap[i, j] = 0;

                        var pokemon = FindPokemonController(i, j);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("x", whitespaceDegree*BlockWidth*_blockScale, "time", PokemonMoveTime,
                                    "easetype", "linear"));
                            pokemon.Move(0, whitespaceDegree);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per column, packs rows 2 to _mapCenterBottom toward row 1 and rows height-3 to _mapCenterTop
    /// toward row height-2, scanning from each border inward.
    /// </summary>
    private void MoveToBorderVertically()
    {
        for (int i = 1; i < _pokeMapWidth - 1; i++)
        {
            for (int j = 2; j <= _mapCenterBottom; j++)
            {
                if (_pokeMap[j, i] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(j, i), Direction.Down);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[j + whitespaceDegree, i] = _pokeMap[j, i];
                        _pokeMap[j, i] = 0;

                        var pokemon = FindPokemonController(j, i);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("y", whitespaceDegree*BlockHeight*_blockScale, "time", PokemonMoveTime, "easetype",
                                    "linear"));
                            pokemon.Move(whitespaceDegree, 0);
                        }
                    }
                }
            }
            for (int j = _pokeMapHeight - 3; j >= _mapCenterTop; j--)
            {
                if (_pokeMap[j, i] != 0)
                {
                    int whitespaceDegree = CountSpace(new Point(j, i), Direction.Up);
                    if (whitespaceDegree != 0)
                    {
                        _pokeMap[j + whitespaceDegree, i] = _pokeMap[j, i];
                        _pokeMap[j, i] = 0;

                        var pokemon = FindPokemonController(j, i);
                        if (pokemon != null)
                        {
                            iTween.MoveAdd(pokemon.gameObject,
                                iTween.Hash("y", whitespaceDegree*BlockHeight*_blockScale, "time", PokemonMoveTime, "easetype",
                                    "linear"));
                            pokemon.Move(whitespaceDegree, 0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// When both matched blocks shared a row the horizontal pass runs first; otherwise the vertical
    /// pass runs first. The order can change where blocks end.
    /// </summary>
    private void MoveToCenterFromAllDirection(Point poke1, Point poke2)
    {
        if (poke1.X == poke2.X)
        {
            MoveToCenterHorizontally();
            MoveToCenterVertically();
        }
        else
        {
            MoveToCenterVertically();
            MoveToCenterHorizontally();
        }
    }

    /// <summary>
    /// Same axis-ordering rule as the center version, using the border passes.
    /// </summary>
    private void MoveToBorderWithAllDirection(Point poke1, Point poke2)
    {
        if (poke1.X == poke2.X)
        {
            MoveToBorderHorizontally();
            MoveToBorderVertically();
        }
        else
        {
            MoveToBorderVertically();
            MoveToBorderHorizontally();
        }
    }

    /// <summary>
    /// Columns 1 to _mapCenterLeft move toward row 1 and the remaining inner columns toward row
    /// height-2. For example, on width 18 that is columns 1-8 and 9-16.
    /// </summary>
    private void LeftGoDownRightGoUp()
    {
        MoveDown(1, _mapCenterLeft);
        MoveUp(_mapCenterRight, _pokeMapWidth - 2);
    }

    /// <summary>
    /// Rows _mapCenterTop and up move toward column 1, while rows 1 to _mapCenterBottom move toward
    /// the last inner column.
    /// </summary>
    private void BottomMoveRightTopGoLeft()
    {
        MoveLeft(_mapCenterTop, _pokeMapHeight - 2);
        MoveRight(1, _mapCenterBottom);
    }

    /// <summary>
    /// Linear search by map coordinates; returns null when no active block is there, and the
    /// callers skip the tween in that case.
    /// </summary>
    private PokemonBlockController FindPokemonController(int x, int y)
    {
        return
            _listPokemon.Where(pokemonController => pokemonController.Position.X == x && pokemonController.Position.Y == y)
                .FirstOrDefault();
    }

    /// <summary>
    /// Counts empty cells from p in the given direction until an occupied cell or the limit,
    /// returning a signed offset to add to the row or column. Left and Down give negative counts,
    /// and the limit is the border ring. For example, Left from column 5 with columns 4 and 3 empty
    /// and 2 occupied gives -2. HorizontalCenter from column 5 with 6 and 7 empty and 8 occupied
    /// gives 2.
    /// </summary>
    private int CountSpace(Point p, Direction direction)
    {
        int count = 0;
        bool stop = true;
        do
        {
            // Enum values without a case leave stop true, so the loop would not end; only the six
            // listed directions are passed in.
            switch (direction)
            {
                case Direction.Left:
                    if (p.Y - Mathf.Abs(count) - 1 > 0 && _pokeMap[p.X, p.Y - Mathf.Abs(count) - 1] == 0)
                        count--;
                    else
                        stop = false;
                    break;
                case Direction.Up:
                    if (p.X + Mathf.Abs(count) + 1 < _pokeMapHeight - 1 && _pokeMap[p.X + Mathf.Abs(count) + 1, p.Y] == 0)
                        count++;
                    else
                        stop = false;
                    break;
                case Direction.Right:
                    if (p.Y + Mathf.Abs(count) + 1 < _pokeMapWidth - 1 && _pokeMap[p.X, p.Y + Mathf.Abs(count) + 1] == 0)
                        count++;
                    else
                        stop = false;
                    break;
                case Direction.Down:
                    if (p.X - Mathf.Abs(count) - 1 > 0 && _pokeMap[p.X - Mathf.Abs(count) - 1, p.Y] == 0)
                        count--;
                    else
                        stop = false;
                    break;
                case Direction.HorizontalCenter:
                    if (p.Y + Mathf.Abs(count) + 1 <= _mapCenterLeft && _pokeMap[p.X, p.Y + Mathf.Abs(count) + 1] == 0)
                        count++;
                    else if (p.Y - Mathf.Abs(count) - 1 >= _mapCenterRight &&
                             _pokeMap[p.X, p.Y - Mathf.Abs(count) - 1] == 0)
                        count--;
                    else
                        stop = false;
                    break;
                case Direction.VerticalCenter:
                    if (p.X + Mathf.Abs(count) + 1 <= _mapCenterBottom && _pokeMap[p.X + Mathf.Abs(count) + 1, p.Y] == 0)
                        count++;
                    else if (p.X - Mathf.Abs(count) - 1 >= _mapCenterTop &&
                             _pokeMap[p.X - Mathf.Abs(count) - 1, p.Y] == 0)
                        count--;
                    else
                        stop = false;
                    break;
                default:
                    break;
            }
        } while (stop);

        return count;
    }

    private enum Direction
    {
        Left = 0,
        Up,
        Right,
        Down,
        HorizontalCenter,
        VerticalCenter
    }

    /// <summary>
    /// Centers the grid horizontally: for width 18 column 8.5 maps to 0, and column 1 maps to -7.5
    /// cell widths times the scale.
    /// </summary>
    private float ConvertMapToScreenX(float x)
    {
        return (x - (_pokeMapWidth - 1.0f)/2)*(_blockScale*BlockWidth);
    }

    /// <summary>
    /// Vertical placement: for height 9 row 4.3 maps to 0, so row 1 sits at -3.3 times the scale.
    /// </summary>
    private float ConvertMapToScreenY(float y)
    {
        return (y - (_pokeMapHeight - 0.4f)/2)*(_blockScale);
    }

    /// <summary>
    /// Ignored when a popup is already open, so it shows once. It freezes input, shows the
    /// game-over layer, records a positive score, and deletes the save so the next launch starts
    /// fresh.
    /// </summary>
    public void GameOver()
    {
        if (IsPopupShow())
        {
            return;
        }

        PokemonBlockController.Freeze = true;
        var gameEndLayer = Instantiate(GameOverLayer, new Vector3(0, 0, -5), Quaternion.identity) as GameObject;
        if (gameEndLayer != null)
        {
            var layer = gameEndLayer.GetComponent<GameOverLayerController>();
            layer.SetInfo(_scoreAreaController.Score, Level);
        }

        SaveScore();
        DeleteSavedGame();

        StaticInterop.ShowBannerAds();
        StaticInterop.ShowPopupAds();

        TrackingService.AnalyticLogEvents("GameData", "PassLevel", string.Format("Level {0}", _level), 1);
        TrackingService.AnalyticLogEvents("GameData", "PassLevelTime", string.Format("Level {0}", _level),
            _timeBarController.GetPlayTime());
    }

    /// <summary>
    /// A score of zero is not recorded.
    /// </summary>
    public void SaveScore()
    {
        if (_scoreAreaController.Score > 0)
        {
            ScoreManager.SaveScore(_scoreAreaController.Score);
        }
    }

    /// <summary>
    /// Highlights the pair found by the last availability scan; it needs exactly two entries and
    /// does nothing while a suggestion is already showing.
    /// </summary>
    public void Suggest()
    {
        if (_isSuggestion)
        {
            return;
        }
        if (_suggestPokemon.Count == 2)
        {
            _suggestPokemon[0].HighlightPokemon();
            _suggestPokemon[1].HighlightPokemon();

            _isSuggestion = true;
        }
    }

    /// <summary>
    /// Unhighlights any suggested block that is not one of the two just matched, since those are
    /// being removed anyway. It then empties the pair until the next availability scan.
    /// </summary>
    public void ClearSuggestions(PokemonBlockController first, PokemonBlockController second)
    {
        if (!_isSuggestion)
        {
            return;
        }
        if (_suggestPokemon[0] != first && _suggestPokemon[0] != second)
        {
            _suggestPokemon[0].UnhighlightPokemon();
        }
        if (_suggestPokemon[1] != first && _suggestPokemon[1] != second)
        {
            _suggestPokemon[1].UnhighlightPokemon();
        }
        _suggestPokemon.Clear();
        _isSuggestion = false;
    }

    /// <summary>
    /// Logs the map row by row, border included, from row 0 up.
    /// </summary>
    private void PrintMap()
    {
        for (int i = 0; i < _pokeMapHeight; i++)
        {
            string row = string.Empty;
            for (int j = 0; j < _pokeMapWidth; j++)
            {
                row += _pokeMap[i, j] + " ";
            }

            Debug.Log(row);
        }
    }

    /// <summary>
    /// Uses a height-to-width ratio near 1.5 or near 4:3, each within 0.1, to set the camera size
    /// and stretch this object vertically. The ranges overlap between 1.4 and about 1.433, where
    /// the second block runs last and wins. Other ratios keep the scene defaults.
    /// </summary>
    private void ConfigCameraAndBackground()
    {
        float screenRatio = (float) Screen.currentResolution.height/Screen.currentResolution.width;
        if (Mathf.Abs(screenRatio - 1.5f) < 0.1f)
        {
            Camera.main.orthographicSize = 5;
            transform.localScale = new Vector3(1, 1.15f, 1);
        }
        if (Mathf.Abs(screenRatio - 1.3333334f) < 0.1f)
        {
            Camera.main.orthographicSize = 6;
            transform.localScale = new Vector3(1, 1.5f, 1);
        }
    }

    /// <summary>
    /// Any active object tagged PopupLayer counts as an open popup; pause, game over and
    /// map-cleared handling all check it.
    /// </summary>
    private bool IsPopupShow()
    {
        var popup = GameObject.FindGameObjectWithTag("PopupLayer");
        return popup != null;
    }

    /// <summary>
    /// Saves the board before quitting so the next launch can continue.
    /// </summary>
    public void ExitGame()
    {
        SaveGame();

        Application.Quit();
    }

    /// <summary>
    /// Pre-creates blocks for a full board and three line segments. Both pools grow on demand if
    /// more are needed.
    /// </summary>
    private void InitPool(int pokemonNumber)
    {
        for (int i = 0; i < pokemonNumber; i++)
        {
            InitPokemon();
        }

        for (int i = 0; i < 3; i++)
        {
            InitConnectedLine();
        }
    }

    /// <summary>
    /// Each new block carries the current _blockScale in its scale, which UpdatePokemonBlockScale
    /// later divides out when the mode changes.
    /// </summary>
    private GameObject InitPokemon()
    {
        var poke =
            Instantiate(Pokemon, new Vector3(0, 0, -2), Quaternion.identity) as GameObject;
        poke.transform.localScale = new Vector3(poke.transform.localScale.x*_blockScale,
            poke.transform.localScale.y*_blockScale, 1);
        poke.GetComponent<PokemonBlockController>().SetBackgroundSprite(_backgroundFolder);

        poke.SetActive(false);
        _pokemonPool.Add(poke);
        return poke;
    }

    private GameObject InitConnectedLine()
    {
        var line =
            Instantiate(ConnectedLine,
                new Vector3(0, 0, -5), Quaternion.identity) as GameObject;
        line.SetActive(false);
        _connectedLinePool.Add(line);
        return line;
    }

    /// <summary>
    /// Reuses the first inactive segment, or creates a new one when all are in use, for example on
    /// a path with more than three segments.
    /// </summary>
    private GameObject GetConnectedLine()
    {
        for (int i = 0; i < _connectedLinePool.Count; i++)
        {
            var line = _connectedLinePool[i];
            if (!line.activeInHierarchy)
            {
                line.SetActive(true);
                return line;
            }
        }

        var newLine=InitConnectedLine();
        newLine.SetActive(true);
        return newLine;
    }

    /// <summary>
    /// Returns the first inactive block activated, creating and registering a new one when none is
    /// free.
    /// </summary>
    private GameObject GetPokemon()
    {
        for (int i = 0; i < _pokemonPool.Count; i++ )
        {
            var poke = _pokemonPool[i];
            if (!poke.activeInHierarchy)
            {
                poke.SetActive(true);
                return poke;
            }
        }

        var newPoke=InitPokemon();

        newPoke.SetActive(true);
        return newPoke;
    }
}
