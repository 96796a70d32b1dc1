using UnityEngine;

/// <summary>
/// The level data, as the level editor saved it under the Resources object "GameLevelManger": two groups of
/// levels made through GameLevel's own editing API. A board is drawn as rows of characters, top row first:
/// '.' a cell the game fills with plain pieces, ' ' no cell, 'h' a hidden cell, 'E' a DropEndSpawn cell,
/// 'U' a DropUpLatticeItem cell, 'S' stone, 'I' ice over a piece, 'B' bomb over a piece, 'K' key, 'A' acorn,
/// 'P' red paint, '+' step box, 'T' time bomb. The top cell of each column spawns the falling pieces.
/// </summary>
public static class GameLevels
{
    static GameLevelManger manger;
    static GameLevelGroup group;
    static int levelCount;

    public static GameLevelManger Build()
    {
        manger = StartTool.Child<GameLevelManger>(null, "GameLevelManger");
        levelCount = 0;
        Item red = GameAssets.pieces[0], orange = GameAssets.pieces[1], green = GameAssets.pieces[3], blue = GameAssets.pieces[4];

        Group();
        // 1: open from the start, a plain board with plenty of moves.
        Level(GameLevelPassType.Score, 25, 5, 3000, Plain(7, 7)).isDefulPass = true;
        // 2: collect two colours.
        GameLevel level = Level(GameLevelPassType.PopItem, 25, 5, 800, Plain(7, 7));
        Target(level, red, 15, GameLevel.LevelTargetType.DieCount);
        Target(level, blue, 15, GameLevel.LevelTargetType.DieCount);
        // 3: pop 40 of two colours and the ice cages, which take two hits.
        level = Level(GameLevelPassType.PopItemTotal, 25, 5, 1000,
            " ...... ", "........", "..I..I..", "........", "...II...", "........", "..I..I..", " ...... ");
        level.popItemTotal = 40;
        Target(level, orange, 20, GameLevel.LevelTargetType.DieCount);
        Target(level, green, 20, GameLevel.LevelTargetType.DieCount);
        Target(level, GameAssets.ice, 6, GameLevel.LevelTargetType.DieCount);
        // 4: the line mode, fewer colours.
        Level(GameLevelPassType.Score, 20, 4, 10000, Plain(7, 7)).levelType = GameLevelType.Diamond;
        // 5: score while the steps run out; the keys reveal the two hidden rows.
        level = Level(GameLevelPassType.ScoreAndStepRunOut, 15, 5, 1200,
            "........", "..K..K..", "........", "........", "...K....", "........", "........", "hhhhhhhh", "hhhhhhhh");
        level.haveHideLattice = true;
        level.hideMapSetting.needItem = GameAssets.key;
        level.hideMapSetting.needCount = 5;
        Load(level, GameAssets.key, 2, LatticeSpawnItemType.DropSpawn);

        Group();
        // 6: every ten blue pieces raise the count of the target pieces on the board.
        level = Level(GameLevelPassType.PopItem, 25, 5, 1000, Plain(8, 8));
        Target(level, red, 20, GameLevel.LevelTargetType.DieCount);
        Target(level, green, 20, GameLevel.LevelTargetType.DieCount);
        level.haveITNItem = true;
        level.itemITNSetting.targetItem = blue;
        level.itemITNSetting.needCount = 10;
        level.itemITNSetting.ITN = 2;
        // 7: acorns fall through the gap and are collected on the bottom row; a bomb goes off twice.
        level = Level(GameLevelPassType.PopItem, 25, 5, 1000,
            "...A...", ".......", "...B...", ".......", "..   ..", "A.UUU.A", ".......", ".......", ".......");
        Target(level, GameAssets.acorn, 3, GameLevel.LevelTargetType.DieCount);
        Load(level, GameAssets.acorn, 1, LatticeSpawnItemType.DropSpawn);
        for (int x = 0; x < level.xCount; x++)
        {
            level.GetLattice(x, 0).isGetDropItemLattice = true;
        }
        // 8: stones break by their neighbours' pops; paint turns pieces red, step boxes add steps, time bombs count down.
        level = Level(GameLevelPassType.PopItem, 25, 5, 1000,
            "........", "..P..+..", "T......T", "........", "........", "..+..P..", "S......S", "SS.SS.SS");
        Target(level, GameAssets.stone, 16, GameLevel.LevelTargetType.PopCount);
        Target(level, red, 25, GameLevel.LevelTargetType.DieCount);
        // 9: after each step a chameleon takes the colour of a piece on a bottom cell and matches as it.
        level = Level(GameLevelPassType.Score, 20, 5, 3000,
            ".......", ".......", ".......", ".......", ".......", ".......", ".......", "E.E.E.E");
        Load(level, GameAssets.chameleon, 3, LatticeSpawnItemType.DropEndSpawn);
        return manger;
    }

    static void Group()
    {
        group = StartTool.Child<GameLevelGroup>(manger.gameObject, "Group" + (manger.groupCount + 1));
        group.ID = manger.groupCount;
        group.isInGame = true;
        group.levelManger = manger;
        manger.groups.Add(group);
    }

    /// <summary>A level of the current group: its board, the first colours as the pieces it spawns, its steps, stars and rewards.</summary>
    static GameLevel Level(GameLevelPassType passType, int steps, int colours, int starScore, params string[] rows)
    {
        GameLevel level = StartTool.Child<GameLevel>(group.gameObject, "Level" + (levelCount + 1));
        level.parentGroup = group;
        level.myGroupID = group.ID;
        level.levelID = levelCount++;
        level.levelInGroundID = group.levelCount;
        group.levels.Add(level);
        level.passType = passType;
        level.stepCount = steps;
        level.getGroundSetting = GameAssets.groundSetting;
        for (int i = 0; i < 3; i++)
        {
            level.starScores[i] = starScore * (i + 1);
            level.levelRewards[i] = new GameLevelRewards { gold = 10 * (i + 1), diamond = i };
        }
        for (int i = 0; i < colours; i++)
        {
            Load(level, GameAssets.pieces[i], 0, LatticeSpawnItemType.DropSpawn);
        }
        level.CreateLattices(rows[0].Length, rows.Length);
        for (int x = 0; x < level.xCount; x++)
        {
            bool spawnSet = false;
            for (int y = level.yCount - 1; y >= 0; y--)
            {
                Lattice lattice = level.GetLattice(x, y);
                Cell(lattice, rows[rows.Length - 1 - y][x]);
                if (!spawnSet && !Lattice.IsNull(lattice))
                {
                    lattice.isSpawn = spawnSet = true;
                }
            }
        }
        return level;
    }

    static void Cell(Lattice lattice, char code)
    {
        Item under = GameAssets.pieces[(lattice.x + 2 * lattice.y) % 5];
        switch (code)
        {
            case ' ': lattice.isNull = true; break;
            case 'h': lattice.isHide = true; break;
            case 'E': lattice.isSpawn = true; lattice.latticeSpawnItemType = LatticeSpawnItemType.DropEndSpawn; break;
            case 'U': lattice.isSpawn = true; lattice.latticeSpawnItemType = LatticeSpawnItemType.DropUpLatticeItem; break;
            case 'S': Layer(lattice, GameAssets.stone); break;
            case 'I': Layer(lattice, under); Layer(lattice, GameAssets.ice); break;
            case 'B': Layer(lattice, under); Layer(lattice, GameAssets.itemManger.GetItem(PopPropsType.Bomb)); break;
            case 'K': Layer(lattice, GameAssets.key); break;
            case 'A': Layer(lattice, GameAssets.acorn); break;
            case 'P': Layer(lattice, GameAssets.paint); break;
            case '+': Layer(lattice, GameAssets.stepBox); break;
            case 'T': Layer(lattice, GameAssets.timeBomb); break;
        }
    }

    /// <summary>A layer holding item at its highest level, with the item's steps to death.</summary>
    static void Layer(Lattice lattice, Item item)
    {
        lattice.AddDefulLayer();
        Lattice.LatticeLayer layer = lattice.GetLastDefulLayer();
        layer.layerObject = item.gameObject;
        layer.itemSpawnInfo.itemLevel = item.itemLevelCount - 1;
        layer.itemSpawnInfo.deathStep = item.deathStep;
    }

    static void Load(GameLevel level, Item item, int maxCount, LatticeSpawnItemType spawnType)
    {
        level.AddLoadItem();
        GameLevel.LevelLoadItem loadItem = level.GetLoadItem(level.loadItemCount - 1);
        loadItem.loadItem = item;
        loadItem.maxCount = maxCount;
        loadItem.spawnType = spawnType;
    }

    static void Target(GameLevel level, Item item, int count, GameLevel.LevelTargetType type)
    {
        level.AddLevelTarget();
        GameLevel.LevelTarget target = level.GetLevelTarget(level.levelTargetCount - 1);
        target.targetItem = item;
        target.targetCount = count;
        target.targetType = type;
    }

    static string[] Plain(int width, int height)
    {
        string[] rows = new string[height];
        for (int y = 0; y < height; y++)
        {
            rows[y] = new string('.', width);
        }
        return rows;
    }
}
