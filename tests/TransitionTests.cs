/*
 * Checks that starting a transition activates the object, calls the middle callback once while the
 * image is fully opaque, then calls the end callback and hides the object, and that a given colour
 * is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TransitionTests
{
    [Fact]
    public void FadeCallsMiddleOnceWhileOpaqueThenEndThenHides()
    {
        Host.Reset();
        GameObject go = new GameObject("Transition", typeof(RectTransform), typeof(Image), typeof(PZ_TransitionController));
        go.SetActive(false);
        Image image = go.GetComponent<Image>();
        int middle = 0, end = 0;
        float alphaAtMiddle = 0;

        // The end callback asserts that middle has already run once, which checks the order of the
        // two callbacks.
        go.GetComponent<PZ_TransitionController>().StartTransition(() => { middle++; alphaAtMiddle = image.color.a; }, () => { end++; Assert.Equal(1, middle); });
        Assert.True(go.activeSelf);
        Host.Run(0.2f);
        Assert.Equal(0, middle);
        Host.Run(1f);

        Assert.Equal(1, middle);
        Assert.True(alphaAtMiddle >= 1f);
        Assert.Equal(1, end);
        Assert.False(go.activeSelf);

        // A fade in a given colour shows that colour.
        go.GetComponent<PZ_TransitionController>().StartTransition(null, null, new Color32(255, 0, 0, 255));
        Host.Run(0.2f);
        // Color32 channels of 255 read back as 1f.
        Assert.Equal((1f, 0f, 0f), (image.color.r, image.color.g, image.color.b));
    }
}
