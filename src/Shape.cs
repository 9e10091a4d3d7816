/*
 * Holds eight fixed dot paths over a nine-dot grid and builds the lookup tables for them: shapes
 * keyed 0 to 7, and arrow images keyed by object name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Shape
{
    #region Sequence

    /// <summary>
    /// Each shape lists grid dot numbers 0 to 8 in tracing order. Each consecutive pair is drawn
    /// with the arrow named by those two digits, in either order.
    /// </summary>
    private int[] _firstShape = { 0, 4, 5, 8, 7 };
    private int[] _secondShape = { 8, 3, 1, 5 };
    private int[] _thirdShape = { 2, 3, 4, 5, 8, 6 };
    private int[] _fourthShape = { 0, 1, 4, 7, 8 };
    private int[] _fifthShape = { 2, 6, 0, 5 };
    private int[] _sixthShape = { 8, 4, 2, 3 };
    private int[] _seventhShape = { 4, 1, 5, 7, 3 };
    private int[] _eighthShape = { 7, 6, 3, 1, 2, 5 };

    #endregion

    #region Public


    public Dictionary<int, int[]> GetShapes()
    {
        Dictionary<int, int[]> shapes = new Dictionary<int, int[]>();
        shapes.Add(0, _firstShape);
        shapes.Add(1, _secondShape);
        shapes.Add(2, _thirdShape);
        shapes.Add(3, _fourthShape);
        shapes.Add(4, _fifthShape);
        shapes.Add(5, _sixthShape);
        shapes.Add(6, _seventhShape);
        shapes.Add(7, _eighthShape);
        return shapes;


    }

    /// <summary>
    /// Dictionary.Add throws an ArgumentException if two arrow images share a name.
    /// </summary>
    public Dictionary<string, Image> GetArrowListDictionary(Image[] arrowList)
    {
        Dictionary<string, Image> arrowListSequenced = new Dictionary<string, Image>();
        for (int i = 0; i < arrowList.Length; i++)
        {
            arrowListSequenced.Add(arrowList[i].name, arrowList[i]);
        }
        return arrowListSequenced;
    }

    #endregion

}
