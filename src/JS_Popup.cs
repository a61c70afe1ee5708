/*
 * Shows and hides stacked UI popups through shared static state: a queue of popups, a pool of
 * tagged overlay CanvasGroups and a flag that marks an overlay fade in progress. ShowPopup and
 * HidePopup wait until no fade is running. Then onChangePopupQueue reveals each queued hidden
 * popup whose popupLevel beats the highest visible one, so lower-level popups wait behind higher
 * ones. Each revealed popup takes a free overlay placed just beneath it; showOverlay fades it in
 * while older overlays dim, and the hide coroutines reverse this when the popup leaves. Animator
 * triggers and a FadeType integer drive each popup's own show and hide animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JS_Popup : MonoBehaviour
{
    /// <summary>
    /// Popups that were shown and not yet hidden, in show order; hidden entries here are waiting
    /// until their level is higher than every visible one.
    /// </summary>
    private static LinkedList<JS_Popup> popupsQueue;

    private static CanvasGroup overlay;
    /// <summary>
    /// Overlays currently in use, oldest first; their count sets how strongly the non-target
    /// overlays are dimmed during a fade.
    /// </summary>
    private static List<CanvasGroup> overlayQueue;
    private static float overlayMaxAlpha = 0.85f;
    /// <summary>
    /// Pool of every overlay tagged Overlay in the scene; an inactive one is free for the next
    /// shown popup to take.
    /// </summary>
    private static List<CanvasGroup> overlays;
    private Animator animator;

    /// <summary>
    /// A queued popup is revealed only when its level is greater than that of every visible queued
    /// popup, so a level of 0 or less is never revealed.
    /// </summary>
    [SerializeField] private int popupLevel;
    [SerializeField] private PopupAnimationType fadeInType;
    [SerializeField] private PopupAnimationType fadeOutType;
    [SerializeField] private bool swipeToTopWithKeyboard;
    private Coroutine deactivateCoroutine;

    /// <summary>
    /// Also true while a popup waits to be revealed, or while its hide waits for a running fade,
    /// since it is removed from the queue only after that wait.
    /// </summary>
    public static bool IsSomethingOn
    {
        get
        {
            return popupsQueue.Count > 0;
        }
    }
    public bool isHidden { get; private set; }

    protected virtual void Awake()
    {
        if (popupsQueue == null)
        {
            popupsQueue = new LinkedList<JS_Popup>();
        }

        if (overlayQueue == null)
        {
            overlayQueue = new List<CanvasGroup>();
        }

        // The statics outlive a scene, so when no stored overlay survives (destroyed objects
        // compare equal to null) the queues are reset and the overlays are found again by tag,
        // stretched to their parent and hidden.
        if (overlays == null || !overlays.Exists(o => o != null))
        {
            popupsQueue.Clear();
            overlayQueue.Clear();
            overlays = new List<CanvasGroup>();
            var overlayObjects = GameObject.FindGameObjectsWithTag("Overlay");
            foreach (var overlayObject in overlayObjects)
            {
                overlays.Add(overlayObject.GetComponent<CanvasGroup>());
                var rect = overlayObject.transform as RectTransform;
                rect.offsetMin = rect.offsetMax = Vector2.zero;
            }
            instaHideOverlays();
        }
        // Drops destroyed overlays, walking backwards so RemoveAt does not skip entries.
        for (int i = overlays.Count - 1; i >= 0; i--)
        {
            if (overlays[i] == null || overlays[i].gameObject == null)
            {
                overlays.RemoveAt(i);
            }
        }

        animator = GetComponent<Animator>();

        isHidden = true;
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
        popupsQueue.Remove(this);
    }

    private void onShowKeyboard()
    {
        animator.SetTrigger("KeyboardShow");
    }

    private void onHideKeyboard()
    {
        animator.SetTrigger("KeyboardHide");
    }

    public virtual void ShowPopup()
    {
        // The popup is enabled and queued while still hidden; it animates in only once
        // onChangePopupQueue, run after any overlay fade ends, finds its level high enough.
        // Example: with a level-1 popup visible, a new level-1 popup stays queued and hidden,
        // while a level-2 one is revealed.
        activatePopup();
        popupsQueue.AddLast(this);
        updateSize();
        JS_CoroutineContext.context.StartCoroutine(waitAnimationProcess(() =>
        {
            onChangePopupQueue();
        }));
        SE_SoundController.Instance.PlaySound(Resources.Load<AudioClip>("Games/QuavebexGames/sounds/sound_popup"));
    }

    void updateSize()
    {
        // Sets sizeDelta to the parent's width and height, which matches the parent rect when the
        // popup's anchors meet at one point.
        var rect = (transform as RectTransform);
        var parent = rect.parent as RectTransform;
        rect.sizeDelta = new Vector2(parent.rect.width, parent.rect.height);
    }

    /// <summary>
    /// Hides without waiting for a running fade, using fade type 0 instead of fadeOutType, then
    /// lets any waiting popup in and fades this popup's overlay out.
    /// </summary>
    public virtual void InstantHidePopup()
    {
        updateSize();
        if (animator != null)
        {
            playAnimation(false, 0);
        }
        if (popupsQueue.Contains(this))
        {
            popupsQueue.Remove(this);
        }
        onChangePopupQueue();
        updateOverlays(this, false);
    }

    /// <summary>
    /// A fadeType below zero, the default, picks fadeInType or fadeOutType from the show flag;
    /// isHidden changes before the animator is told, so queue checks see the new state at once.
    /// </summary>
    private void playAnimation(bool show, int fadeType = -1)
    {
        if (fadeType < 0)
        {
            fadeType = (int)(show ? fadeInType : fadeOutType);
        }
        isHidden = !show;
        animator.SetInteger("FadeType", fadeType);
        animator.SetTrigger(show ? "ShowTrigger" : "HideTrigger");
    }

    private IEnumerator deactivateCor(float t)
    {
        yield return new WaitForSeconds(t);
        gameObject.SetActive(false);
        gameObject.transform.SetAsFirstSibling();
    }

    private void deactivatePopup()
    {
        if (deactivateCoroutine != null)
        {
            StopCoroutine(deactivateCoroutine);
        }
        deactivateCoroutine = StartCoroutine(deactivateCor(2f));
    }

    /// <summary>
    /// Cancels a pending delayed deactivation so that a popup shown again right after a hide is not
    /// switched off later.
    /// </summary>
    private void activatePopup()
    {
        if (deactivateCoroutine != null)
        {
            StopCoroutine(deactivateCoroutine);
        }
        gameObject.SetActive(true);
    }

    protected virtual void onShowPopup()
    {
    }

    /// <summary>
    /// Waits for any overlay fade to finish; the popup is dequeued and animated out only if it is
    /// still visible, but the higher-pitched sound plays either way.
    /// </summary>
    public virtual void HidePopup()
    {
        JS_CoroutineContext.context.StartCoroutine(waitAnimationProcess(() =>
        {
            updateSize();
            if (!isHidden)
            {
                playAnimation(false);
                if (popupsQueue.Contains(this))
                {
                    popupsQueue.Remove(this);
                }
                onChangePopupQueue();
                updateOverlays(this, false);
            }
            SE_SoundController.Instance.PlaySoundWithPitch(Resources.Load<AudioClip>("Games/QuavebexGames/sounds/sound_popup"), 1.8f);
        }));
    }

    private static void onChangePopupQueue()
    {
        // First pass finds the highest level among visible queued popups, 0 if none. The second
        // pass reveals every hidden popup above that level, and lvl is not raised inside it, so
        // several can appear together: with level 1 visible and levels 2 and 3 waiting, both show.
        var lvl = 0;
        foreach (var p in popupsQueue)
        {
            if (!p.isHidden && p.popupLevel > lvl)
            {
                lvl = p.popupLevel;
            }
        }
        foreach (var p in popupsQueue)
        {
            if (p.isHidden && p.popupLevel > lvl)
            {
                p.activatePopup();
                // Moving the popup to the end of its parent's children draws it over its siblings
                // and over the overlay that updateOverlays then places below it.
                p.transform.SetAsLastSibling();
                p.playAnimation(true);
                p.onShowPopup();
                updateOverlays(p, true);
            }
        }
    }

    /// <summary>
    /// Set while an overlay fade coroutine runs; waitAnimationProcess polls it each frame, so show
    /// and hide actions queue behind the fade.
    /// </summary>
    private static bool animationInProcess;
    
    private static IEnumerator waitAnimationProcess(System.Action action)
    {
        while (animationInProcess)
        {
            yield return null;
        }
        action();
    }

    /// <summary>
    /// The overlay this popup took in showOverlay; the hide coroutines fade it out and clear it.
    /// </summary>
    private CanvasGroup myOverlay;

    /// <summary>
    /// One overlay fade runs at a time, because a new call stops the previous one. Hiding picks the
    /// real-time variant when timeScale is 0, since Time.deltaTime is then zero and the scaled fade
    /// would never end.
    /// </summary>
    private static void updateOverlays(JS_Popup p, bool show)
    {
        if (overlayCoroutine != null)
        {
            JS_CoroutineContext.context.StopCoroutine(overlayCoroutine);
        }
        if (show)
        {
            overlayCoroutine = JS_CoroutineContext.context.StartCoroutine(showOverlay(p));
        }
        else
        {
            if (Time.timeScale > 0)
            {
                overlayCoroutine = JS_CoroutineContext.context.StartCoroutine(hideOverlay(p));
            }
            else
            {
                overlayCoroutine = JS_CoroutineContext.context.StartCoroutine(hideOverlayRealTime(p));
            }
        }
    }

    private static Coroutine overlayCoroutine;

    private static IEnumerator updateOverlay(JS_Popup p, bool show)
    {
        if (Time.timeScale > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        else
        {
            yield return new WaitForSecondsRealtime(0.04f);
        }
        if (overlayCoroutine != null)
        {
            JS_CoroutineContext.context.StopCoroutine(overlayCoroutine);
        }
        if (show)
        {
            overlayCoroutine = JS_CoroutineContext.context.StartCoroutine(showOverlay(p));
        }
        else
        {
            if (Time.timeScale > 0)
            {
                overlayCoroutine = JS_CoroutineContext.context.StartCoroutine(hideOverlay(p));
            }
            else
            {
                overlayCoroutine = JS_CoroutineContext.context.StartCoroutine(hideOverlayRealTime(p));
            }
        }
    }

    /// <summary>
    /// Deactivating and zeroing every pooled overlay makes all of them free for showOverlay.
    /// </summary>
    private static void instaHideOverlays()
    {
        foreach (var o in overlays)
        {
            o.gameObject.SetActive(false);
            o.alpha = 0.0f;
        }
    }

    private static IEnumerator showOverlay(JS_Popup p)
    {
        animationInProcess = true;
        // Takes the first pooled overlay that is not active in the hierarchy and records it both
        // in overlayQueue and on the popup.
        CanvasGroup target = null;
        foreach (var o in overlays)
        {
            if (!o.gameObject.activeInHierarchy)
            {
                overlayQueue.Add(o);
                target = o;
                p.myOverlay = o;
                break;
            }
        }
        // Walks the queue from newest to oldest to the first visible popup and puts the overlay
        // one sibling index below it, so it covers everything behind that popup.
        var last = popupsQueue.Last;
        while (last != null)
        {
            if (!last.Value.isHidden)
            {
                target.transform.SetSiblingIndex(last.Value.transform.GetSiblingIndex() - 1);
                break;
            }
            last = last.Previous;
        }
        target.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();
        // The target gains 3 alpha per unscaled second, about 0.28 s to reach 0.85. Every other
        // queued overlay gets (0.85 - target) / (count - 1) * 1.25, clamped to 0..0.85: with two
        // in use and the target at 0.5 the older one is 0.4375, and it reaches 0 once the target
        // is full. With one in use the division is never evaluated.
        do
        {
            target.alpha = Mathf.Min(overlayMaxAlpha, target.alpha + Time.unscaledDeltaTime * 3.0f);
            foreach (var o in overlayQueue)
            {
                if (o != target)
                {
                    o.alpha = Mathf.Min(overlayMaxAlpha, Mathf.Max(0, (overlayMaxAlpha - target.alpha) / (overlayQueue.Count - 1) * 1.25f));
                }
            }
            yield return new WaitForEndOfFrame();
        } while (target.alpha < overlayMaxAlpha);

        animationInProcess = false;
    }

    /// <summary>
    /// Waits a frame and 0.3 scaled seconds, then lowers the popup's overlay by 3 per second while
    /// older overlays brighten by the showOverlay formula, then frees it from overlayQueue and the
    /// popup and deactivates it. A popup without an overlay only toggles the flag.
    /// </summary>
    private static IEnumerator hideOverlay(JS_Popup p)
    {
        animationInProcess = true;
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.3f);
        var target = p.myOverlay;
        if (target != null)
        {
            target.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
            do
            {
                target.alpha = Mathf.Min(overlayMaxAlpha, target.alpha - Time.deltaTime * 3.0f);
                foreach (var o in overlayQueue)
                {
                    if (o != target)
                    {
                        o.alpha = Mathf.Min(overlayMaxAlpha, Mathf.Max(0, (overlayMaxAlpha - target.alpha) / (overlayQueue.Count - 1) * 1.25f));
                    }
                }
                yield return new WaitForEndOfFrame();
            } while (target.alpha > 0);
            overlayQueue.Remove(target);
            p.myOverlay = null;
            target.gameObject.SetActive(false);
        }

        animationInProcess = false;
    }

    /// <summary>
    /// Does the same fade as hideOverlay, but each step subtracts three times the unscaled frame
    /// delta, with 0.04 s real-time waits between steps, so it advances while timeScale is 0.
    /// </summary>
    private static IEnumerator hideOverlayRealTime(JS_Popup p)
    {
        animationInProcess = true;
        yield return new WaitForSecondsRealtime(0.04f);
        var target = p.myOverlay;
        if (target != null)
        {
            target.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(0.04f);
            do
            {
                target.alpha = Mathf.Min(overlayMaxAlpha, target.alpha - Time.unscaledDeltaTime * 3.0f);
                foreach (var o in overlayQueue)
                {
                    if (o != target)
                    {
                        o.alpha = Mathf.Min(overlayMaxAlpha, Mathf.Max(0, (overlayMaxAlpha - target.alpha) / (overlayQueue.Count - 1) * 1.25f));
                    }
                }
                yield return new WaitForSecondsRealtime(0.04f);
            } while (target.alpha > 0);
            overlayQueue.Remove(target);
            p.myOverlay = null;
            target.gameObject.SetActive(false);
        }

        animationInProcess = false;
    }

    /// <summary>
    /// Switches the object off only if the popup is hidden at that moment, so a popup shown again
    /// after its hide began stays on.
    /// </summary>
    void Event_deactivate()
    {
        gameObject.SetActive(!isHidden);
    }

}
