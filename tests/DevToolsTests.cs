using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// A message box as a scene would hold it: it shows what it is opened with.
public class TestMessageBoxView : View
{
    public Dictionary<string, object> Shown { get { return m_Parameters; } }
}

// The editor and developer tools, for what they do when the game runs.
public class DevToolsTests : EngineTest
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    static GameObject Quad(string name, Transform parent, float width)
    {
        var piece = new GameObject(name);
        piece.transform.SetParent(parent, false);
        var mesh = new Mesh { vertices = new[] { new Vector3(-width / 2f, -0.5f, 0f), new Vector3(width / 2f, 0.5f, 0f) } };
        mesh.RecalculateBounds();
        piece.AddComponent<MeshFilter>().sharedMesh = mesh;
        piece.AddComponent<MeshRenderer>();
        return piece;
    }

    [Fact]
    public void DevToolsDoTheirWorkAtRunTime()
    {
        // Atlas builder: resolutions sort largest scale first and equal by scale; a build from old data moves its
        // settings into the new format once.
        var resolutions = new List<AtlasBuilderResolution> { new AtlasBuilderResolution { Scale = 0.5f }, new AtlasBuilderResolution { Scale = 2f }, new AtlasBuilderResolution() };
        resolutions.Sort();
        Assert.Equal(new[] { "@2x", "@1x", "@0.5x" }, resolutions.ConvertAll(r => r.ToString()));
        Assert.True(new AtlasBuilderResolution { Scale = 2f } == resolutions[0]);
        var builder = new GameObject("Atlas").AddComponent<AlriLixAtlasBuilder>();
        var oldScale = typeof(AlriLixAtlasBuilder).GetField("m_ScaleFactor", Private);
        oldScale.SetValue(builder, 0.5f);
        builder.OnBeforeSerialize();
        Assert.Equal(0.5f, builder.Settings.ScaleFactor);
        oldScale.SetValue(builder, 3f);
        builder.OnBeforeSerialize();
        Assert.Equal(0.5f, builder.Settings.ScaleFactor);
        builder.Initialize();
        builder.Initialize();
        Assert.Single(builder.Resolutions);

        // Flow utility: the message box and the reset question open as popups with their texts.
        FlowManager.Instance.Initialize("XML/DevToolsTestFlow", "HOME");
        FlowManager.Instance.Launch();
        EngineHost.Frames(3);
        FlowManagerUtility.ShowResetPopup();
        EngineHost.Frames(3);
        Assert.Equal("MESSAGE_BOX", FlowManager.Instance.CurrentView.Key);
        var shown = Object.FindObjectOfType<TestMessageBoxView>().Shown;
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("Reset_PopUp"), shown["MessageBoxText"]);
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("YesButtonMsg"), shown["YesButton"]);
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("NoButtonMsg"), shown["NoButton"]);
        Assert.True(FlowManager.Instance.TriggerAction("CLOSE"));
        EngineHost.Frames(3);
        FlowManagerUtility.ShowMessageBox("Hello");
        EngineHost.Frames(3);
        Assert.Equal("Hello", Object.FindObjectOfType<TestMessageBoxView>().Shown["MessageBoxPopup"]);

        // FTUX: a hint seen stays seen in the next run.
        Assert.False(FTUXUtilities.PerformedJump);
        FTUXUtilities.PerformedJump = true;
        EngineHost.Frames(1);
        EngineHost.Reset(DataPath);
        EngineHost.Boot();
        Assert.True(FTUXUtilities.PerformedJump);
        Assert.False(FTUXUtilities.PlayedPauseMenuFTUX);

        // Scalable box: sized for its content plus its margin, the middle piece repeats its texture and the right
        // piece goes to the anchor; content that fits between the ends hides the middle.
        var box = new GameObject("Box");
        box.SetActive(false);
        var scalable = box.AddComponent<ScalableBox>();
        scalable.m_LeftPiece = Quad("Left", box.transform, 1f);
        scalable.m_MiddlePiece = Quad("Middle", box.transform, 1f);
        scalable.m_RightPiece = Quad("Right", box.transform, 1f);
        scalable.m_ExpendAnchor = new GameObject("Anchor").transform;
        scalable.m_ExpendAnchor.position = new Vector3(4f, 0f, 0f);
        scalable.m_DefaultSize = 5f;
        box.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(4f, scalable.m_MiddlePiece.transform.localScale.x);
        Assert.Equal(4f, scalable.m_MiddlePiece.GetComponent<Renderer>().material.mainTextureScale.x);
        Assert.Equal(new Vector3(4f, 0f, 0f), scalable.m_RightPiece.transform.position);
        scalable.UpdateBoxSize(1f);
        Assert.Equal(0f, scalable.m_MiddlePiece.transform.localScale.x);
    }
}
