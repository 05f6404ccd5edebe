/*
 * Drives five of the game's components, one per test: a splash screen that depends on the operator
 * channel, the update progress panel, a rigidbody rig, an animation rig and a mirror of the UI
 * camera's selection. Each test builds objects and sets a component's public fields or flags. It
 * then runs frames with Engine.Frame or Engine.RunFrames and checks what changed.
 */
using SmoothMoves;
using UnityEngine;
using Xunit;

public class ComponentTests : EngineTest
{
    /// <summary>
    /// Operator channel config with only the bundle flag left open for string.Format; the other
    /// attributes stay the same in every splash test.
    /// </summary>
    const string Operator = "<config><Operator channelid=\"7\" channelflag=\"c\" contentflag=\"d\" bundleflag=\"{0}\" /></config>";

    /// <summary>
    /// The loader stays inactive while the component is added and wired, so whatever runs when it
    /// becomes active already finds the config and the splash art in place.
    /// </summary>
    SecondSplash Splash(string bundleflag, GameObject splashArt)
    {
        GameObject loader = new GameObject("loader");
        loader.SetActive(false);
        SecondSplash splash = loader.AddComponent<SecondSplash>();
        splash.operatorChannelConfig = new TextAsset(string.Format(Operator, bundleflag));
        splash.objSecondSplash = splashArt;
        loader.SetActive(true);
        return splash;
    }

    [Fact]
    public void SecondSplashShowsOnChinanetForItsDuration()
    {
        GameObject splashArt = new GameObject("splash");
        splashArt.SetActive(false);
        Splash("chinanet", splashArt);

        Assert.True(splashArt.activeSelf);
        // A condition that never holds makes RunFrames run all 90 frames; the art must still show
        // after them and go within the next 20, which bounds the splash duration in frames.
        Engine.RunFrames(() => false, 90);
        Assert.True(splashArt.activeSelf);
        Assert.True(Engine.RunFrames(() => !splashArt.activeSelf, 20));
    }

    [Fact]
    public void SecondSplashStaysHiddenOnOtherChannels()
    {
        GameObject splashArt = new GameObject("splash");
        // The art starts active, so the check below shows that the splash hides it on a channel
        // other than chinanet.
        Splash("other", splashArt);

        Assert.False(splashArt.activeSelf);
    }

    [Fact]
    public void UpdateProgressPanelResetsWhenShownAndStopsWhenHidden()
    {
        GameObject panel = new GameObject("progress");
        UIUpdateProgress progress = panel.AddComponent<UIUpdateProgress>();
        progress.updateVersion = panel.AddComponent<UpdateGameVersion>();
        progress.labelCurFileProgress = panel.AddComponent<UILabel>();
        progress.labelTotalProgress = panel.AddComponent<UILabel>();
        progress.labelTotalDownloadBytes = panel.AddComponent<UILabel>();
        progress.sliderCurFileProgress = panel.AddComponent<UISlider>();
        progress.sliderTotalFileProgress = panel.AddComponent<UISlider>();
        // Stale text and slider values, so the asserts after EnabelShow(true) prove that it resets
        // them.
        progress.labelCurFileProgress.text = "old";
        progress.sliderTotalFileProgress.value = 0.5f;

        progress.EnabelShow(true);
        Assert.Equal(string.Empty, progress.labelCurFileProgress.text);
        Assert.Equal(0f, progress.sliderTotalFileProgress.value);
        Assert.Equal(Vector3.zero, panel.transform.localPosition);
        Engine.Frame();
        Assert.Equal("0%", progress.labelCurFileProgress.text);
        Assert.Equal("0%", progress.labelTotalProgress.text);

        progress.EnabelShow(false);
        // Text written after hiding survives a frame, showing that the panel stops refreshing its
        // labels once hidden.
        progress.labelTotalProgress.text = "kept";
        Engine.Frame();
        Assert.Equal("kept", progress.labelTotalProgress.text);
        Assert.Equal(new Vector3(10000, 0, 0), panel.transform.localPosition);
    }

    [Fact]
    public void RigidbodyFlagsLaunchResetPushAndSpinTheBody()
    {
        GameObject body = new GameObject("body");
        Rigidbody rigidbody = body.AddComponent<Rigidbody>();
        TestRigidbody test = body.AddComponent<TestRigidbody>();
        test.resetTrans = new GameObject("reset").transform;
        test.resetTrans.localPosition = new Vector3(0, 1, 0);
        test.targetTrans = new GameObject("target").transform;
        test.targetTrans.localPosition = new Vector3(3, -1, 1);

        // One frame moves the body to resetTrans, sets both velocities and zero angular drag, and
        // clears the flag, so later frames do not repeat the launch.
        test.doAddBothForce = true;
        Engine.Frame();
        Assert.False(test.doAddBothForce);
        Assert.Equal(new Vector3(0, 1, 0), body.transform.localPosition);
        Assert.Equal(new Vector3(6, 54, 2), rigidbody.velocity);
        Assert.Equal(new Vector3(0, 0, 4000), rigidbody.angularVelocity);
        Assert.Equal(0f, rigidbody.angularDrag);

        test.doResetPos = true;
        Engine.Frame();
        Assert.False(rigidbody.useGravity);
        Assert.Equal(float.MaxValue, rigidbody.angularDrag);

        test.doAddForce = true;
        Engine.Frame();
        Assert.Equal(new Vector3(14, 104, 10), rigidbody.velocity);

        test.doRotate = true;
        Engine.Frame();
        // A quaternion stores the sine of half its angle, so sin 5° in y, to four decimals,
        // matches a turn of 10 degrees about y.
        Assert.Equal(System.Math.Sin(5 * System.Math.PI / 180), rigidbody.rotation.y, 4);
    }

    [Fact]
    public void AnimationTestPlaysTheClipThroughEitherComponent()
    {
        GameObject actor = new GameObject("actor");
        Animation animation = actor.AddComponent<Animation>();
        BoneAnimation boneAnimation = actor.AddComponent<BoneAnimation>();
        TestSmootMoveAnim test = actor.AddComponent<TestSmootMoveAnim>();

        // doAnimPlay plays Smile on the Animation component only; BoneAnimation reports just the
        // clip last passed to its Play.
        test.doAnimPlay = true;
        Engine.Frame();
        Assert.True(animation.IsPlaying("Smile"));
        Assert.False(boneAnimation.IsPlaying("Smile"));

        test.doSMPlay = true;
        Engine.Frame();
        Assert.True(boneAnimation.IsPlaying("Smile"));
    }

    [Fact]
    public void UICameraTestMirrorsTheSelectedObject()
    {
        TestUICamera test = new GameObject("camera").AddComponent<TestUICamera>();
        GameObject button = new GameObject("button");
        UICamera.selectedObject = button;

        Engine.Frame();
        Assert.Same(button, test.globalObj);
        // Clearing the static selection must clear the mirror on the next frame too, so the
        // component copies null as well.
        UICamera.selectedObject = null;
        Engine.Frame();
        Assert.Null(test.globalObj);
    }
}
