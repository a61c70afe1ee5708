/*
 * Holds two static tables of three ascending goals per level, built once by the static constructor
 * before the class is first used. Each row reads n, 2n, 3n. Both tables have 64 rows: a zero row
 * followed by three identical blocks of 21 levels, so level numbers can serve directly as indexes.
 * The rows are int arrays in a List<int[]>, so reading past row 63 throws
 * ArgumentOutOfRangeException.
 */
using System.Collections.Generic;
using UnityEngine;


public class PZ_PlayFabController : MonoBehaviour
{
    /// <summary>
    /// The index is the level number and each row holds three goals, e.g. starsBubz[3] is {2, 4,
    /// 6}.
    /// </summary>
    public static List<int[]> starsBubz;
    public static List<int[]> starsZeep;

	private const int minInGameBubz = 1;
	private const int maxInGameBubz = 10;

    static PZ_PlayFabController()
    {
        List<int[]> _starsBubz = new List<int[]>();

        // Row 0 keeps the indexes aligned with level numbers that start at 1.
        _starsBubz.Add(new int[] { 0, 0, 0 });
        // Goals rise in steps: n is 1 for levels 1-2, 2 for 3-5, 3 for 6-7 and 4 for 8-9. It then
        // grows by one per level, from 5 at level 10 to 15 at level 20, and jumps to 20 at level
        // 21; e.g. level 14 needs 9, 18 and 27.
        _starsBubz.Add(new int[] { 1, 2, 3 }); // level 1
        _starsBubz.Add(new int[] { 1, 2, 3 }); // level 2
        _starsBubz.Add(new int[] { 2, 4, 6 }); // level 3
        _starsBubz.Add(new int[] { 2, 4, 6 }); // level 4
        _starsBubz.Add(new int[] { 2, 4, 6 }); // level 5
        _starsBubz.Add(new int[] { 3, 6, 9 }); // level 6
        _starsBubz.Add(new int[] { 3, 6, 9 }); // level 7
        _starsBubz.Add(new int[] { 4, 8, 12 }); // level 8
        _starsBubz.Add(new int[] { 4, 8, 12 }); // level 9
        _starsBubz.Add(new int[] { 5, 10, 15 }); // level 10
        _starsBubz.Add(new int[] { 6, 12, 18 }); // level 11
        _starsBubz.Add(new int[] { 7, 14, 21 }); // level 12
        _starsBubz.Add(new int[] { 8, 16, 24 }); // level 13
        _starsBubz.Add(new int[] { 9, 18, 27 }); // level 14
        _starsBubz.Add(new int[] { 10, 20, 30 }); // level 15
        _starsBubz.Add(new int[] { 11, 22, 33 }); // level 16
        _starsBubz.Add(new int[] { 12, 24, 36 }); // level 17
        _starsBubz.Add(new int[] { 13, 26, 39 }); // level 18
        _starsBubz.Add(new int[] { 14, 28, 42 }); // level 19
        _starsBubz.Add(new int[] { 15, 30, 45 }); // level 20
        _starsBubz.Add(new int[] { 20, 40, 60 }); // level 21

        // Rows 22 to 42 repeat levels 1 to 21 unchanged, so level 22 has the same goals as level
        // 1.
        _starsBubz.Add(new int[] { 1, 2, 3 });
        _starsBubz.Add(new int[] { 1, 2, 3 });
        _starsBubz.Add(new int[] { 2, 4, 6 });
        _starsBubz.Add(new int[] { 2, 4, 6 });
        _starsBubz.Add(new int[] { 2, 4, 6 });
        _starsBubz.Add(new int[] { 3, 6, 9 });
        _starsBubz.Add(new int[] { 3, 6, 9 });
        _starsBubz.Add(new int[] { 4, 8, 12 });
        _starsBubz.Add(new int[] { 4, 8, 12 });
        _starsBubz.Add(new int[] { 5, 10, 15 });
        _starsBubz.Add(new int[] { 6, 12, 18 });
        _starsBubz.Add(new int[] { 7, 14, 21 });
        _starsBubz.Add(new int[] { 8, 16, 24 });
        _starsBubz.Add(new int[] { 9, 18, 27 });
        _starsBubz.Add(new int[] { 10, 20, 30 });
        _starsBubz.Add(new int[] { 11, 22, 33 });
        _starsBubz.Add(new int[] { 12, 24, 36 });
        _starsBubz.Add(new int[] { 13, 26, 39 });
        _starsBubz.Add(new int[] { 14, 28, 42 });
        _starsBubz.Add(new int[] { 15, 30, 45 });
        _starsBubz.Add(new int[] { 20, 40, 60 });

        // Rows 43 to 63 repeat the same 21 rows a third time; level 43 matches level 1, and level
        // 63 matches level 21.
        _starsBubz.Add(new int[] { 1, 2, 3 });
        _starsBubz.Add(new int[] { 1, 2, 3 });
        _starsBubz.Add(new int[] { 2, 4, 6 });
        _starsBubz.Add(new int[] { 2, 4, 6 });
        _starsBubz.Add(new int[] { 2, 4, 6 });
        _starsBubz.Add(new int[] { 3, 6, 9 });
        _starsBubz.Add(new int[] { 3, 6, 9 });
        _starsBubz.Add(new int[] { 4, 8, 12 });
        _starsBubz.Add(new int[] { 4, 8, 12 });
        _starsBubz.Add(new int[] { 5, 10, 15 });
        _starsBubz.Add(new int[] { 6, 12, 18 });
        _starsBubz.Add(new int[] { 7, 14, 21 });
        _starsBubz.Add(new int[] { 8, 16, 24 });
        _starsBubz.Add(new int[] { 9, 18, 27 });
        _starsBubz.Add(new int[] { 10, 20, 30 });
        _starsBubz.Add(new int[] { 11, 22, 33 });
        _starsBubz.Add(new int[] { 12, 24, 36 });
        _starsBubz.Add(new int[] { 13, 26, 39 });
        _starsBubz.Add(new int[] { 14, 28, 42 });
        _starsBubz.Add(new int[] { 15, 30, 45 });
        _starsBubz.Add(new int[] { 20, 40, 60 });

        starsBubz = _starsBubz;

        // The second table has the same layout, with a zero row and three copies of 21 levels, and
        // its goals are never higher than the first table's at the same level.
        List<int[]> _starsZeep = new List<int[]>();
        _starsZeep.Add(new int[] { 0, 0, 0 });
        // n is 1 for levels 1-7, 2 for 8-13, 3 for 14-19, 4 for level 20 and 5 for level 21.
        _starsZeep.Add(new int[] { 1, 2, 3 }); // lvl 1
        _starsZeep.Add(new int[] { 1, 2, 3 }); // lvl 2
        _starsZeep.Add(new int[] { 1, 2, 3 }); // lvl 3
        _starsZeep.Add(new int[] { 1, 2, 3 }); // lvl 4
        _starsZeep.Add(new int[] { 1, 2, 3 }); // lvl 5
        _starsZeep.Add(new int[] { 1, 2, 3 }); // lvl 6
        _starsZeep.Add(new int[] { 1, 2, 3 }); // lvl 7
        _starsZeep.Add(new int[] { 2, 4, 6 }); // lvl 8
        _starsZeep.Add(new int[] { 2, 4, 6 }); // lvl 9
        _starsZeep.Add(new int[] { 2, 4, 6 }); // lvl 10
        _starsZeep.Add(new int[] { 2, 4, 6 }); // lvl 11
        _starsZeep.Add(new int[] { 2, 4, 6 }); // lvl 12
        _starsZeep.Add(new int[] { 2, 4, 6 }); // lvl 13
        _starsZeep.Add(new int[] { 3, 6, 9 }); // lvl 14
        _starsZeep.Add(new int[] { 3, 6, 9 }); // lvl 15
        _starsZeep.Add(new int[] { 3, 6, 9 }); // lvl 16
        _starsZeep.Add(new int[] { 3, 6, 9 }); // lvl 17
        _starsZeep.Add(new int[] { 3, 6, 9 }); // lvl 18
        _starsZeep.Add(new int[] { 3, 6, 9 }); // lvl 19
        _starsZeep.Add(new int[] { 4, 8, 12 }); // lvl 20
        _starsZeep.Add(new int[] { 5, 10, 15 }); // lvl 21

        // Rows 22 to 42 copy levels 1 to 21.
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 4, 8, 12 });
        _starsZeep.Add(new int[] { 5, 10, 15 });

        // Rows 43 to 63 copy levels 1 to 21 once more.
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 1, 2, 3 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 2, 4, 6 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 3, 6, 9 });
        _starsZeep.Add(new int[] { 4, 8, 12 });
        _starsZeep.Add(new int[] { 5, 10, 15 });

        starsZeep = _starsZeep;
    }

    public static int[] GetStarsBubz(int level)
    {
        return starsBubz[level];
    }
    
    public static int[] GetStarsZeep(int level)
    {
        return starsZeep[level];
    }

    public static int GetMinInGameBubz(int level)
    {
        return minInGameBubz;
    }

    public static int GetMaxInGameBubz(int level)
    {
        return maxInGameBubz;
    }

}
