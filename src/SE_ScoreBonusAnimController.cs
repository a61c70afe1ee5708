/*
 * Plays the perfect or intact bonus sequence, and halts the clip when each one ends.
 */
using GAF.Core;
using GAFInternal.Core;
using UnityEngine;

public class SE_ScoreBonusAnimController : MonoBehaviour {
    [Header ("Animations")]
    [SerializeField] private GAFMovieClip _clip;

    private void Awake () {
        // Frames 103 and 164 mark the end of the two sequences, so the clip stops instead of
        // running on into the next one.
        _clip.addTrigger (ClipEndPerfect, 103);
        _clip.addTrigger (ClipEndIntact, 164);
    }

    public void Perfect () {
        _clip.setSequence (SE_ScoreBonusAnim.perfect.ToString (), true);
    }
    public void Intact () {
        _clip.setSequence (SE_ScoreBonusAnim.intact.ToString (), true);
    }

    private void ClipEndPerfect (GAFBaseClip clip) {
        _clip.stop ();
    }

    private void ClipEndIntact (GAFBaseClip clip) {
        _clip.stop ();
    }
}
