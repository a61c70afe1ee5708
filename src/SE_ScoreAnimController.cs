/*
 * Shows a chain count as two digit sprites and the score as formatted text, then fires the pop
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class SE_ScoreAnimController : MonoBehaviour {
    [Header ("Animator")]
    [SerializeField] private Animator _animator;

    [Header ("Images")]
    [SerializeField] private Image _label;
    [SerializeField] private Image _number01;
    [SerializeField] private Image _number02;
    [SerializeField] private Text _score;

    private void Start () {
        
    }
    
    public void DisplayChain (int chain, int score) {
        if (chain > 99)
            chain = 99;
        
        // The count is capped at 99 so it fits two digits. For example, 37 gives n1 = 3 and n2 =
        // 7, which load chain_03 and chain_07.
        int n1 = chain / 10;
        int n2 = chain % 10;

        _number01.sprite = Resources.Load<Sprite> ("Games/SplashEscape/sprites/effects/chain/chain_0" + n1);
        _number02.sprite = Resources.Load<Sprite> ("Games/SplashEscape/sprites/effects/chain/chain_0" + n2);

        _animator.SetTrigger ("ChainPop");

        // The "n0" format adds group separators from the current culture and shows no decimals.
        _score.text = score.ToString("n0");
    }
}
