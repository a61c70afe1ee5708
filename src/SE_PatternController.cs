/*
 * Returns a random pattern from one of four serialized difficulty pools.
 */
using UnityEngine;

public class SE_PatternController : MonoBehaviour {
    [Header ("Patterns")]
    [SerializeField] private SE_Pattern[] _easy;
    [SerializeField] private SE_Pattern[] _medium;
    [SerializeField] private SE_Pattern[] _hard;
    [SerializeField] private SE_Pattern[] _expert;
    
    private void Awake () {
        
    }

    public SE_Pattern GetRandomPatternEasy () {
        // The integer Random.Range excludes the maximum, so the index lies in 0 to Length-1. With
        // an empty pool the range is 0 to 0, and indexing [0] throws.
        int rand = Random.Range (0, _easy.Length);
        return _easy [rand];
    }

    public SE_Pattern GetRandomPatternMedium () {
        int rand = Random.Range (0, _medium.Length);
        return _medium [rand];
    }

    public SE_Pattern GetRandomPatternHard () {
        int rand = Random.Range (0, _hard.Length);
        return _hard [rand];
    }

    public SE_Pattern GetRandomPatternExpert () {
        int rand = Random.Range (0, _expert.Length);
        return _expert [rand];
    }
}
