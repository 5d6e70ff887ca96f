using UnityEngine;
using Xunit;

public class LocalizationTests : EngineTest
{
    [Fact]
    public void LocalizedSpriteShowsTheSpriteOfTheCurrentLanguageOnceAwake()
    {
        // The win text prefab as the game holds it: a LocalizedSprite on an AlriLix of the words atlas.
        var prefab = Resources.Load<LocalizedSprite>("Prefabs/UI/WinText");
        prefab.m_SpriteBaseName = "WINS_";

        var winText = Object.Instantiate(prefab);

        string sprite = winText.GetComponent<AlriLix>().CurrentSprite;
        Assert.Equal("WINS_" + LocalizationManager.Instance.Language, sprite);
        Assert.Equal("WINS_EN", sprite);
    }

    [Fact]
    public void BoundedTextShrinksATooLargeTextDownToItsMinimumAndGrowsBackForAShortOne()
    {
        // Bounds of 1 x 1 local units; a character is 0.8 characterSize wide, a line 1.6 high.
        var title = Object.Instantiate(Resources.Load<BoundedText>("Prefabs/UI/Title"));
        var textMesh = title.GetComponent<TextMesh>();
        textMesh.characterSize = 0.1f;
        title.m_CharacterSizeMin = 0.05f;

        title.UpdateText("GO!");
        Assert.Equal(0.1f, textMesh.characterSize);

        title.UpdateText("TWENTY CHARACTERS...");
        Assert.Equal(0.0625f, textMesh.characterSize, 4);
        Assert.Equal(1f, title.GetComponent<Renderer>().bounds.size.x, 4);

        title.UpdateText("FAR TOO MANY CHARACTERS TO FIT AT ALL");
        Assert.Equal(0.05f, textMesh.characterSize);

        title.UpdateText("GO!");
        Assert.Equal(0.1f, textMesh.characterSize);
    }
}
