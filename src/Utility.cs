/*
 * Text and array helpers. One wraps words into lines, one keeps only the leading words that fit,
 * and a pair converts int grids to and from flat row-major arrays by raw byte copy.
 */
using System;
using UnityEngine;

public static class Utility
{
    public static string SplitLineToFitWidth(string input, int lineLength)
    {
        string[] words = input.Split(' ');
        string result = string.Empty;
        string tempLine = string.Empty;
        foreach (var word in words)
        {
            // Each candidate starts with a space, so the first line's length counts a leading
            // space; "ab cd ef" at 5 gives the line "ab" followed by the line "cd ef".
            string tempPotential = tempLine + ' ' + word;
            if (tempPotential.Length > lineLength)
            {
                result = result + tempLine + '\n';
                tempLine = word;
            }
            else
            {
                tempLine = tempPotential;
            }
        }
        result += tempLine;
        // Drops the first character, which is either the first line's leading space or the newline
        // added when the first word alone is too long.
        return result.Substring(1, result.Length - 1);
    }

    public static string TrimText(string input, int lineLength)
    {
        string[] words = input.Split(' ');
        string result = string.Empty;
        string tempLine = string.Empty;
        foreach (var word in words)
        {
            string tempPotential = tempLine + ' ' + word;
            // Stops at the first word that would overflow, so "Hello big world" at 10 gives "Hello
            // big"; a first word that is too long gives an empty string.
            if (tempPotential.Length > lineLength)
                return tempLine.Length == 0 ? tempLine : tempLine.Substring(1);

            tempLine = tempPotential;
        }
        result += tempLine;
        return result.Substring(1, result.Length - 1);
    }

    #region Array utility

    public static int[] Convert2DTo1DArray(int[,] srcArray)
    {
        int[] destArray = new int[srcArray.Length];

        // BlockCopy counts bytes, 4 per int, and reads a 2D array row by row, so a 2 by 3 grid
        // becomes 6 values from 24 bytes.
        Buffer.BlockCopy(srcArray, 0, destArray, 0, srcArray.Length * 4);

        return destArray;
    }

    public static int[,] Convert1DTo2DArray(int[] srcArray, int row, int col)
    {
        var destArray = new int[row, col];
        for (var i = 0; i < row; i++)
        {
            Buffer.BlockCopy(srcArray, i * col * 4, destArray, i * col * 4, col * 4);
        }
        return destArray;
    }

    #endregion 
}
