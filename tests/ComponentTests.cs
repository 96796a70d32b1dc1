/*
 * Builds one game object per test, adds the component under test and drives it with
 * Player.RunFrame, RunSeconds or Player.Tap before checking the state it leaves behind. Database
 * makes an item database with one-based ids, and Tile copies the GameAssets.tile prefab under a
 * new board. Random components are run repeatedly until every outcome should have shown up. Logged
 * output is caught by swapping Console.Error for a StringWriter.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The small components, each on an object built here, run as Unity runs them.</summary>
public class ComponentTests : GameTest
{
    /// <summary>
    /// Argument i becomes item id i + 1, with level 5 as both its minimum and its maximum, so ids
    /// are one-based while database.items is zero-based.
    /// </summary>
    static InvDatabase Database(params InvBaseItem.Slot[] slots)
    {
        InvDatabase database = new GameObject("database").AddComponent<InvDatabase>();
        for (int i = 0; i < slots.Length; i++)
        {
            database.items.Add(new InvBaseItem { id = i + 1, slot = slots[i], minItemLevel = 5, maxItemLevel = 5 });
        }
        return database;
    }

    [Fact]
    public void EquipItemsEquipsItsListedItemsOnStartAndRemovesItself()
    {
        InvDatabase database = Database(InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield);
        GameObject hero = new GameObject("hero");
        EquipItems equip = hero.AddComponent<EquipItems>();
        // Id 2 is database.items[1], the shield, and id 9 matches no item, so the weapon slot must
        // stay empty.
        equip.itemIDs = new[] { 2, 9 };
        Player.RunFrame();

        // InvEquipment is never added here, so it must appear during that frame; the level of 5
        // follows from the 5 to 5 range.
        InvEquipment equipment = hero.GetComponent<InvEquipment>();
        Assert.Null(equipment.GetItem(InvBaseItem.Slot.Weapon));
        Assert.Same(database.items[1], equipment.GetItem(InvBaseItem.Slot.Shield).baseItem);
        Assert.Equal(5, equipment.GetItem(InvBaseItem.Slot.Shield).itemLevel);
        Assert.Null(hero.GetComponent<EquipItems>());
    }

    [Fact]
    public void EquipRandomItemEquipsAnyItemOfTheFirstDatabaseOnClick()
    {
        Database(InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield);
        EquipRandomItem button = new GameObject("button").AddComponent<EquipRandomItem>();
        button.equipment = new GameObject("hero").AddComponent<InvEquipment>();
        // A slot stays empty only if all ten taps pick the same item; at even odds that is 2 ×
        // (1/2)^10, one run in 512.
        for (int i = 0; i < 10; i++)
        {
            Player.Tap(button.gameObject);
        }
        Assert.NotNull(button.equipment.GetItem(InvBaseItem.Slot.Weapon));
        Assert.NotNull(button.equipment.GetItem(InvBaseItem.Slot.Shield));
    }

    [Fact]
    public void UVAnimationStepsThroughTheSheetCellsAndWraps()
    {
        GameObject sheet = new GameObject("sheet");
        Material material = sheet.AddComponent<Renderer>().material = new Material();
        UVAnimationScript animation = sheet.AddComponent<UVAnimationScript>();
        animation.scrollSpeed = 0.09f;
        animation.countX = 2;
        animation.countY = 2;
        List<Vector2> offsets = new List<Vector2>();
        // Each 0.1 s step should move one cell of the 2 by 2 sheet. The expected list reads as
        // cells 1, 2, 3 and then 0, at x = (cell mod 2) / 2 and y = (cell div 2) / 2, and the
        // scale is 1/2 each way.
        for (int i = 0; i < 4; i++)
        {
            RunSeconds(0.1f);
            offsets.Add(material.mainTextureOffset);
        }
        Assert.Equal(new Vector2(0.5f, 0.5f), material.mainTextureScale);
        Assert.Equal(new[] { new Vector2(0.5f, 0f), new Vector2(0f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0f, 0f) }, offsets);
    }

    [Fact]
    public void TestDLogsTheCurveKeysThenEasesInAndOut()
    {
        TestD test = new GameObject("test").AddComponent<TestD>();
        test.tweenPosition = test.gameObject.AddComponent<TweenPosition>();
        // Keyframe arguments are time, value, inTangent and outTangent, so both keys start with
        // tangents that sum to 1, and the test expects them to sum to 0 after the frame.
        test.tweenPosition.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        StringWriter log = new StringWriter();
        TextWriter error = System.Console.Error;
        System.Console.SetError(log);
        Player.RunFrame();
        System.Console.SetError(error);

        // This is the second key as built above, so the keys are logged before their tangents
        // change.
        Assert.Contains("Time:1 Value:1 InTangent:1 OutTangent:0", log.ToString());
        Assert.All(test.tweenPosition.animationCurve.keys, key => Assert.Equal(0f, key.inTangent + key.outTangent));
    }

    [Fact]
    public void ParticleStopPlayStopsTheParticlesAfterItsTime()
    {
        GameObject effect = new GameObject("effect");
        ParticleSystem particles = effect.AddComponent<ParticleSystem>();
        effect.AddComponent<ParticleStopPlay>().time = 0.3f;
        // 0.25 s, and then 0.35 s in all, bracket the 0.3 s stop time.
        RunSeconds(0.25f);
        Assert.True(particles.isPlaying);
        RunSeconds(0.1f);
        Assert.False(particles.isPlaying);
    }

    [Fact]
    public void SetHornShowsAndHidesEachHornOnItsOwn()
    {
        GroundSide side = new GameObject("side").AddComponent<GroundSide>();
        side.leftHorn = new GameObject("leftHorn").transform;
        side.rightHorn = new GameObject("rightHorn").transform;
        // The two calls pass opposite flags, which shows that each argument sets only its own
        // horn.
        side.SetHorn(false, true);
        Assert.False(side.leftHorn.gameObject.activeSelf);
        Assert.True(side.rightHorn.gameObject.activeSelf);
        side.SetHorn(true, false);
        Assert.True(side.leftHorn.gameObject.activeSelf);
        Assert.False(side.rightHorn.gameObject.activeSelf);
    }

    static UI_ItemUI Tile(Item item)
    {
        UI_ItemUI tile = NGUITools.AddChild(new GameObject("board"), GameAssets.tile.gameObject).GetComponent<UI_ItemUI>();
        tile.SetItem(item);
        return tile;
    }

    [Fact]
    public void APopOrDieAnimationShowsOnlyTheOneOfItsTilesLevel()
    {
        UI_ItemUI tile = Tile(GameAssets.stone);
        tile.itemLevel = 1;
        OnPopOrOnDieToPlayAnimation animations = NGUITools.AddChild<OnPopOrOnDieToPlayAnimation>(tile.gameObject);
        // With itemLevel 1, only index 1 of the three should stay active.
        animations.animations = new[] { new GameObject("level0").AddComponent<Animation>(), new GameObject("level1").AddComponent<Animation>(), new GameObject("level2").AddComponent<Animation>() };
        Player.RunFrame();
        Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(animations.animations, animation => animation.gameObject.activeSelf));
    }

    [Fact]
    public void ATileFadedOutComesBackAndAStoneHighlightsOnce()
    {
        UI_ItemUI tile = Tile(GameAssets.stone);
        Player.RunFrame();
        tile.getItemAlpha.SetAlpha(0f);
        tile.getItemAlpha.SetAlpha(1f);
        Assert.Equal(1f, tile.uiTexture.color.a);

        // A stone takes no touch, so it shows no select clip, but its highlight still passes.
        tile.SetGamingType(ItemGaingType.OnHighlight);
        RunSeconds(0.5f);
        Assert.NotEqual(ItemGaingType.OnHighlight, tile.itemGamingType);
    }

    [Fact]
    public void RandomSetUITextureCanPickEachOfItsTextures()
    {
        Texture2D[] textures = { new Texture2D(), new Texture2D(), new Texture2D() };
        HashSet<Texture> picked = new HashSet<Texture>();
        // Each pass uses a new object, which picks a texture in its first frame; at even odds some
        // texture stays unpicked in about 3 × (2/3)^12 of runs, near 2%.
        for (int i = 0; i < 12; i++)
        {
            RandomSetUITexture random = new GameObject("random").AddComponent<RandomSetUITexture>();
            random.textures = textures;
            Player.RunFrame();
            picked.Add(random.GetComponent<UITexture>().mainTexture);
        }
        Assert.Equal(3, picked.Count);
    }
}
