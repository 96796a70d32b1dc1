using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// The project's assets: the prefabs and settings the scenes point at, and the Resources the code loads by name.
/// Items, effects, the tile and ground prefabs, the pop patterns, the line awards, the prop list, the goods
/// lists, and the Resources "GameLevelManger" (the levels, see GameLevels) and "ItemManger". Art and sounds are
/// blank placeholders named after what uses them.
/// </summary>
public static class GameAssets
{
    public static UI_ItemUI tile;
    public static Ground ground;
    public static POPComposeSetting popComposeSetting;
    public static LinePopSetting linePopSetting;
    public static GameSoundSetting gameSoundSetting;
    public static GameEffectSetting gameEffectSetting;
    public static PuzzlePopProps puzzlePopProps;
    public static GoodsListSetting goldStoreSetting;
    public static GoodsListSetting diamondStoreSetting;
    public static GameLevelManger levelManger;
    public static ItemManger itemManger;

    /// <summary>The plain pieces, one per colour; a level spawns the first ones.</summary>
    public static Item[] pieces;
    /// <summary>The board features the levels place.</summary>
    public static Item stone, ice, key, acorn, paint, stepBox, timeBomb, chameleon;
    public static GroundSetting groundSetting;

    /// <summary>The clips the code plays by name through AudionManger.</summary>
    static readonly string[] soundNames = {
        "04 - Sun Will Shine - Loop", "05 - Day Trip - Loop", "WinLoseJingles_Electronic_003", "WinLoseJingles_Honkey Tonk_002",
        "PUZZLE_Success_Guitar_1_Fast_Three_Note_Climb_Dry_stereo", "PUZZLE_Success_Harp_Three_Note_Fast_Wet_stereo",
        "MOVEMENT_Snow_RR1_mono", "MOVEMENT_Snow_RR2_mono" };

    static GameObject assets;
    static Item.SoundSetting itemSounds;

    public static void Register()
    {
        Player.Build(() =>
        {
            assets = StartTool.Child(null, "Assets");
            BuildEffects();
            BuildItems();
            BuildTile();
            BuildGround();
            BuildPatterns();
            BuildLineAwards();
            BuildStore();
            levelManger = GameLevels.Build();
            Player.MarkAsset(assets);
            Player.MarkAsset(levelManger.gameObject);
        });
        Player.RegisterResource("GameLevelManger", levelManger.gameObject);
        Player.RegisterResource("ItemManger", itemManger.gameObject);
        foreach (string soundName in soundNames)
        {
            Player.RegisterResource(soundName, StartTool.Sound(soundName));
        }
    }

    static ItemEffect popEffect, lineEffect, bombEffect, sameEffect, spawnEffect, highlightEffect, showEffect;

    static void BuildEffects()
    {
        popEffect = Effect("PopEffect");
        lineEffect = Effect("LineEffect");
        StartTool.Wire(StartTool.Add<VerticalAndHorizontalParticle>(lineEffect.gameObject));
        bombEffect = Effect("BombEffect");
        StartTool.Add<ParticleSystem>(bombEffect.gameObject);
        StartTool.Add<ParticleStopPlay>(bombEffect.gameObject).time = 0.3f;
        sameEffect = Effect("SamePopEffect");
        spawnEffect = Effect("SpawnEffect");
        highlightEffect = Effect("HighlightEffect");
        showEffect = Effect("GroundShowEffect");
        gameEffectSetting = StartTool.Child<GameEffectSetting>(assets, "GameEffectSetting");
        gameEffectSetting.bigBombEffect = Effect("BigBombEffect");
        gameSoundSetting = StartTool.Child<GameSoundSetting>(assets, "GameSoundSetting");
        Fill<AudioClip>(gameSoundSetting, StartTool.Sound);
        itemSounds = new Item.SoundSetting();
        Fill<AudioClip>(itemSounds, StartTool.Sound);
    }

    /// <summary>An effect prefab: it plays its short clip and removes itself.</summary>
    static ItemEffect Effect(string name)
    {
        ItemEffect effect = StartTool.Child<ItemEffect>(assets, name);
        effect.lifeTime = 0.5f;
        Animation animation = StartTool.Add<Animation>(effect.gameObject);
        animation.clip = StartTool.Clip(name, 0.5f);
        animation.AddClip(animation.clip, name);
        return effect;
    }

    static void BuildItems()
    {
        itemManger = StartTool.Child<ItemManger>(assets, "ItemManger");
        string[] colourNames = { "Red", "Orange", "Yellow", "Green", "Blue", "Purple" };
        Color[] colours = { new Color(1f, 0.2f, 0.2f), new Color(1f, 0.6f, 0.1f), new Color(1f, 0.9f, 0.2f), new Color(0.3f, 0.9f, 0.3f), new Color(0.3f, 0.5f, 1f), new Color(0.7f, 0.3f, 0.9f) };
        pieces = new Item[colourNames.Length];
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i] = NewItem(colourNames[i], ItemType.Deful, 1);
            pieces[i].itemColor = colours[i];
            pieces[i].effectSetting.highlightEffect = highlightEffect;
        }

        // The props sit on a plain piece (not full), so they keep its colour; the same-colour and line
        // props stand alone.
        foreach (PopPropsType type in Enum.GetValues(typeof(PopPropsType)))
        {
            Item prop = NewItem(type.ToString(), ItemType.PopProps, 1);
            prop.popPropsType = type;
            prop.isFull = type == PopPropsType.SamePop || type == PopPropsType.Line;
            prop.isPop = false;
            prop.depth = 2;
            prop.score = type == PopPropsType.SamePop ? 50 : 200;
            prop.effectSetting.spawnEffect = spawnEffect;
            itemManger.popPropsItems.Add(prop);
        }
        Prop(PopPropsType.HorizontalPop).effectSetting.popEffect = lineEffect;
        Prop(PopPropsType.VerticalPop).effectSetting.popEffect = lineEffect;
        Prop(PopPropsType.Bomb).effectSetting.popEffect = bombEffect;
        Prop(PopPropsType.HightScoreBomb).effectSetting.popEffect = bombEffect;
        Prop(PopPropsType.HightScoreBomb).score = 500;
        Prop(PopPropsType.SamePop).effectSetting.popEffect = sameEffect;
        // A bomb that went off stays as a special trigger and goes off once more after the drop.
        Prop(PopPropsType.Bomb).life = 2;

        // A blocker that breaks when a neighbour pops, one level at a time.
        stone = Obstacle("Stone", 2, false, false);
        // A cage over a plain piece: it takes the pops meant for the piece, two of them.
        ice = Obstacle("Ice", 1, false, false);
        ice.isFull = false;
        ice.sidePop = false;
        ice.isStopPop = true;
        ice.isStopLine = true;
        ice.life = 2;
        ice.depth = 3;
        // Side-popped pieces that fall: the hidden map's key, the paint that recolours pieces, the step
        // box and the time bomb counting down steps.
        key = Obstacle("Key", 1, true, true);
        paint = Obstacle("RedPaint", 1, true, true);
        paint.onPlayerDeathSpecialEvent.Add(new Item.SpecialEventSetting { eventType = ItemSpecialEventType.ReplacedItems, item = pieces[0], count = 5 });
        stepBox = Obstacle("StepBox", 1, true, true);
        stepBox.onPlayerDeathSpecialEvent.Add(new Item.SpecialEventSetting { eventType = ItemSpecialEventType.AddStep, count = 3 });
        timeBomb = Obstacle("TimeBomb", 1, true, true);
        timeBomb.isDeathStep = true;
        timeBomb.deathStep = 10;
        // A drop prop, collected on the lattices that get drops.
        acorn = NewItem("Acorn", ItemType.DropProps, 1);
        acorn.isPop = false;
        // A piece that matches as the colour it was given, shown by its special prefab.
        chameleon = NewItem("Chameleon", ItemType.Deful, 1);
        chameleon.getExpandPopComposeItem.expandType = ExpandPopComposeItem.RandomAssign;
        for (int i = 0; i < 5; i++)
        {
            chameleon.AddExpandPopComposeItem(pieces[i]);
        }
        GameObject mark = StartTool.Child(assets, "ChameleonMark");
        chameleon.itemSpecialPrefab = StartTool.Add<ItemSpecialPrefab>(mark);
        StartTool.Wire(StartTool.Child<ShowCurExpandItemTexture>(mark, "CurItem"));
        StartTool.Wire(StartTool.Child<ColorSameToItemColor>(mark, "Tint"));
    }

    static Item Prop(PopPropsType type)
    {
        return itemManger.GetItem(type);
    }

    /// <summary>An item prefab under ItemManger with a texture per level, the item sounds and the pop effect.</summary>
    static Item NewItem(string name, ItemType type, int levels)
    {
        Item item = StartTool.Child<Item>(itemManger.gameObject, name);
        item.itemName = name;
        item.itemType = type;
        item.depth = 1;
        item.score = 10;
        for (int i = 0; i < levels; i++)
        {
            item.AddItemLevel();
            item.GetItemLevelData(i).itemTexuture = StartTool.Texture(levels > 1 ? name + i : name);
        }
        item.soundSetting = itemSounds;
        item.effectSetting.popEffect = popEffect;
        return item;
    }

    static Item Obstacle(string name, int levels, bool isDrop, bool isTouch)
    {
        Item item = NewItem(name, ItemType.Obstacle, levels);
        item.isDrop = isDrop;
        item.isTouch = isTouch;
        item.isPop = false;
        item.isCanLine = false;
        item.sidePop = true;
        return item;
    }

    /// <summary>
    /// The tile: the texture, outline and count label, the collider the board's touch hits, a clip for each
    /// of UI_ItemUI's clip fields, and the move tween that reports back to MoveFinished (a target and method
    /// name, so each copy calls its own tile).
    /// </summary>
    static void BuildTile()
    {
        tile = StartTool.Child<UI_ItemUI>(assets, "Tile");
        GameObject go = tile.gameObject;
        go.tag = "Item";
        StartTool.Add<BoxCollider>(go).size = new Vector3(128f, 128f, 1f);
        tile.uiTexture = StartTool.Child<UITexture>(go, "uiTexture");
        tile.itemOutlineTexture = StartTool.Child<UITexture>(go, "itemOutlineTexture");
        tile.itemCountLabel = StartTool.Child<UILabel>(go, "itemCountLabel");
        TweenAlpha countTween = StartTool.Add<TweenAlpha>(tile.itemCountLabel.gameObject);
        countTween.from = 0f;
        countTween.duration = 0.3f;
        Animation animation = StartTool.Add<Animation>(go);
        Fill<AnimationClip>(tile, name =>
        {
            AnimationClip clip = StartTool.Clip(name, name == "staticClip" || name == "promptClip" ? 1f : 0.3f);
            animation.AddClip(clip, name);
            return clip;
        });
        animation.clip = tile.staticClip;
        TweenPosition move = StartTool.Add<TweenPosition>(go);
        move.AddOnFinished(new EventDelegate(tile, "MoveFinished"));
    }

    /// <summary>The ground under each cell: its parts named after Ground's fields, with the board's textures.</summary>
    static void BuildGround()
    {
        groundSetting = StartTool.Child<GroundSetting>(assets, "GroundSetting");
        Fill<Texture2D>(groundSetting, StartTool.Texture);
        ground = StartTool.Wire(StartTool.Child<Ground>(assets, "Ground"));
        foreach (UITexture part in ground.GetComponentsInChildren<UITexture>())
        {
            part.material = new Material();
        }
        ground.hideMapObj.SetActive(false);
        ground.dropIcon.SetActive(false);
        ground.groundSetting = groundSetting;
        ground.showEffect = showEffect;
    }

    /// <summary>
    /// The pop patterns, weakest first (the board tries the last first): 3 in a row or column pop; 4 make a
    /// line prop of their direction on a piece of their colour; L and T shapes a bomb; 5 the same-colour prop.
    /// </summary>
    static void BuildPatterns()
    {
        popComposeSetting = StartTool.Child<POPComposeSetting>(assets, "POPComposeSetting");
        Pattern(POPComposeSetting.POPComposeType.DefulPop, 60, null, "XXX", "X|X|X");
        Pattern(POPComposeSetting.POPComposeType.Composite, 120, Prop(PopPropsType.HorizontalPop), "XXXX");
        Pattern(POPComposeSetting.POPComposeType.Composite, 120, Prop(PopPropsType.VerticalPop), "X|X|X|X");
        Pattern(POPComposeSetting.POPComposeType.Composite, 180, Prop(PopPropsType.Bomb),
            "X..|X..|XXX", "..X|..X|XXX", "XXX|X..|X..", "XXX|..X|..X", "XXX|.X.|.X.", ".X.|.X.|XXX", "X..|XXX|X..", "..X|XXX|..X");
        Pattern(POPComposeSetting.POPComposeType.Spawn, 300, Prop(PopPropsType.SamePop), "XXXXX", "X|X|X|X|X");
    }

    /// <summary>One pattern per shape, rows top first and split by '|', X a cell of the match.</summary>
    static void Pattern(POPComposeSetting.POPComposeType type, int score, Item composeItem, params string[] shapes)
    {
        foreach (string shape in shapes)
        {
            string[] rows = shape.Split('|');
            popComposeSetting.AddPOPCompose();
            POPComposeSetting.POPCompose compose = popComposeSetting.GetPopCompose(popComposeSetting.POPComposeCount - 1);
            compose.composeType = type;
            compose.score = score;
            compose.composeItem = composeItem;
            for (int x = 0; x < rows[0].Length; x++)
            {
                compose.AddXLattices();
            }
            for (int y = 0; y < rows.Length; y++)
            {
                compose.AddYLattices();
            }
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[0].Length; x++)
                {
                    compose.GetLattice(x, y).isNull = rows[rows.Length - 1 - y][x] != 'X';
                }
            }
        }
    }

    /// <summary>
    /// The line mode's entries, one per line length from 1: the score (length² × 100) and, for long lines, an
    /// award: a line prop on a piece at 5, a bomb at 6, a stand-alone line prop at 7 and more.
    /// </summary>
    static void BuildLineAwards()
    {
        linePopSetting = StartTool.Child<LinePopSetting>(assets, "LinePopSetting");
        linePopSetting.lineSound = StartTool.Sound("LineSound");
        for (int i = 0; i < 9; i++)
        {
            linePopSetting.AddSetting();
            LinePopSetting.LineSettingInfo info = linePopSetting.GetSettingInfo(i);
            info.getScore = (i + 1) * (i + 1) * 100;
        }
        LineAward(4, LinePopSetting.SettingType.Composite, PopPropsType.HorizontalPop);
        LineAward(5, LinePopSetting.SettingType.Composite, PopPropsType.Bomb);
        LineAward(6, LinePopSetting.SettingType.Spawn, PopPropsType.Line);
    }

    static void LineAward(int index, LinePopSetting.SettingType type, PopPropsType prop)
    {
        LinePopSetting.LineSettingInfo info = linePopSetting.GetSettingInfo(index);
        info.haveAward = true;
        info.settingType = type;
        info.spawnItem = Prop(prop);
        info.sound = StartTool.Sound("LineAward");
    }

    /// <summary>
    /// The props the player owns and uses on the board (the kinds UsePuzzleProps handles), sold for diamonds;
    /// the gold page (gold and a prop pack for diamonds, gold for money) and the diamond page (for money).
    /// </summary>
    static void BuildStore()
    {
        puzzlePopProps = StartTool.Child<PuzzlePopProps>(assets, "PuzzlePopProps");
        PuzzlePopProps.PuzzlePopPropsType[] propTypes = { PuzzlePopProps.PuzzlePopPropsType.ClearLattice, PuzzlePopProps.PuzzlePopPropsType.Horizontal, PuzzlePopProps.PuzzlePopPropsType.SamePop, PuzzlePopProps.PuzzlePopPropsType.ITNProps };
        for (int i = 0; i < propTypes.Length; i++)
        {
            PuzzlePopProps.PropsData prop = new PuzzlePopProps.PropsData();
            prop.propsID = propTypes[i].ToString();
            prop.propsType = propTypes[i];
            prop.propsIcon = StartTool.Texture("Prop" + prop.propsID);
            prop.propEffect = i == 1 ? lineEffect : popEffect;
            prop.propPrice = 10 + 5 * i;
            puzzlePopProps.AddProp(prop);
        }
        goldStoreSetting = StartTool.Child<GoodsListSetting>(assets, "GoldStoreSetting");
        Goods(goldStoreSetting, StoreGoods.GoodsType.Gold, 500, StoreGoods.GoodsType.Diamond, 5, null);
        Goods(goldStoreSetting, StoreGoods.GoodsType.Gold, 1200, StoreGoods.GoodsType.Diamond, 10, null);
        Goods(goldStoreSetting, StoreGoods.GoodsType.Gold, 5000, StoreGoods.GoodsType.Money, 1.99f, "gold_5000");
        Goods(goldStoreSetting, StoreGoods.GoodsType.Props, 5, StoreGoods.GoodsType.Diamond, 30, null).propsID = "ClearLattice";
        diamondStoreSetting = StartTool.Child<GoodsListSetting>(assets, "DiamondStoreSetting");
        Goods(diamondStoreSetting, StoreGoods.GoodsType.Diamond, 10, StoreGoods.GoodsType.Money, 0.99f, "diamond_10");
        Goods(diamondStoreSetting, StoreGoods.GoodsType.Diamond, 60, StoreGoods.GoodsType.Money, 4.99f, "diamond_60");
        Goods(diamondStoreSetting, StoreGoods.GoodsType.Diamond, 130, StoreGoods.GoodsType.Money, 9.99f, "diamond_130");
    }

    static StoreGoods Goods(GoodsListSetting list, StoreGoods.GoodsType getType, int getCount, StoreGoods.GoodsType payType, float payCount, string productID)
    {
        StoreGoods goods = new StoreGoods();
        goods.getType = getType;
        goods.getCount = getCount;
        goods.goodsIcon = StartTool.Texture(getType.ToString());
        goods.payType = payType;
        goods.payCount = payCount;
        goods.payItemIcon = StartTool.Texture(payType.ToString());
        goods.goodsAndroidID = goods.goodsIOSID = productID;
        list.goods.Add(goods);
        return goods;
    }

    /// <summary>Sets every public field of type T on target to the asset made for the field's name.</summary>
    static void Fill<T>(object target, Func<string, T> make)
    {
        foreach (FieldInfo field in target.GetType().GetFields())
        {
            if (field.FieldType == typeof(T))
            {
                field.SetValue(target, make(field.Name));
            }
        }
    }
}
