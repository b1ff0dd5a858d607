/*
 * Plays the scene that Scene.Build sets up by sending Scene.Do text commands, then checks the
 * slots, panels and level text that result. The constructor sends console output into a
 * StringWriter and seeds UnityEngine.Random with 7 before building the scene, so tests can search
 * everything that was printed. Slots are read as strings of the form type/two-digit level, with
 * "-" for an empty slot. Commands number slots from 1, while Scene.Slots indexes them from 0.
 * Start, Pair, PlayToLevelUp and FinishLevelUp are the shared steps that most tests chain
 * together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test plays through example/'s scene as a user does; the class runs its tests one at a time
public class GameTests
{
    private StringWriter output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        UnityEngine.Random.InitState(7);
        Scene.Build();
    }

    private static void Start(int items)
    {
        Scene.Do("click Btn_start");
        for (int i = 0; i < items; i++)
        {
            Scene.Do("click Base_Btn");
        }
    }

    // Two slots that hold the same item, one that fits
    private static (int, int) Pair(Func<string, bool> fits)
    {
        var slots = Scene.Slots();
        // Scans each pair a<b of the 12 slots and returns the first as 1-based numbers, so equal
        // items at indexes 2 and 7 give (3, 8). It returns (0, 0) when no pair passes the filter.
        for (int a = 0; a < 12; a++)
        {
            for (int b = a + 1; b < 12; b++)
            {
                if (slots[a] != "-" && slots[a] == slots[b] && fits(slots[a]))
                {
                    return (a + 1, b + 1);
                }
            }
        }
        return (0, 0);
    }

    // Merges or draws until the three pieces are in, then runs the level-up to its end
    private static void PlayToLevelUp()
    {
        // The loop is capped at 300 turns. Each turn drags the first equal pair, or clicks
        // Base_Btn when there is none, then lets 0.5 s of game time pass.
        for (int turn = 0; turn < 300 && !Scene.Main.zaozi.activeSelf; turn++)
        {
            var (a, b) = Pair(item => true);
            Scene.Do(a > 0 ? "drag " + a + " " + b : "click Base_Btn");
            Scene.Do("wait 0.5");
        }
        Assert.True(Scene.Main.zaozi.activeSelf);
    }

    private static void FinishLevelUp()
    {
        // The loop is capped at 500 frames, which is 10 s of game time at Engine.step 0.02. It
        // stops early on the first frame after which zaozi is hidden.
        for (int frame = 0; frame < 500 && Scene.Main.zaozi.activeSelf; frame++)
        {
            Engine.Frame();
        }
    }

    [Fact]
    public void StartMenuOpensPanelsAndQuits()
    {
        Scene.Do("click Btn_PPS");
        Assert.False(Scene.StartPanel.activeSelf);
        Assert.True(Scene.PPSPanel.activeSelf);
        Scene.Do("click Btn_Back");
        Assert.True(Scene.StartPanel.activeSelf);
        Assert.False(Scene.PPSPanel.activeSelf);
        Scene.Do("click Btn_start");
        Assert.True(Scene.MainPanel.activeSelf);
        Assert.Equal("练气", Scene.Main.info.text);
        Scene.Do("click Btn_Out");
        Assert.True(Application.hasQuit);
        Assert.Contains("游戏结束", output.ToString());
    }

    [Fact]
    public void BaseButtonFillsTheNextSlotThenTheFirstEmptied()
    {
        Scene.Do("click Btn_start");
        for (int slot = 1; slot <= 12; slot++)
        {
            Scene.Do("click Base_Btn");
            Assert.Matches("^(灵|盾|魔)/01$", Scene.Item(slot));
        }
        // Items starting with "魔" are left out because a merged 魔 can keep its source slot filled
        // (see OnlyMergedMoLeavesALowerMo), and this test needs slot a emptied.
        var (a, b) = Pair(item => !item.StartsWith("魔"));
        Scene.Drag(a, b);
        Assert.Equal("-", Scene.Item(a));
        Scene.Do("click Base_Btn");
        Assert.NotEqual("-", Scene.Item(a));
    }

    [Fact]
    public void MergeTakesOnlyTheSameItem()
    {
        Start(12);
        var (a, b) = Pair(item => !item.StartsWith("魔"));
        var type = Scene.Item(a).Split('/')[0];
        Scene.Drag(a, b);
        Assert.Equal("-", Scene.Item(a));
        Assert.Equal(type + "/02", Scene.Item(b));
        var before = Scene.Slots();
        // other is the first filled slot whose item differs from the merged one. Dragging it onto
        // b, and onto the now empty a, must leave every slot unchanged.
        var other = Array.FindIndex(before, item => item != "-" && item != before[b - 1]) + 1;
        Scene.Drag(other, b);
        Scene.Drag(other, a);
        Assert.Equal(before, Scene.Slots());
    }

    [Fact]
    public void FurnaceTakesTheNeededPiece()
    {
        Start(12);
        var need = Scene.Main.mImage.sprite.name;
        var (a, b) = Pair(item => item.StartsWith("灵") || item.StartsWith(need));
        var item = Scene.ItemAt(b);
        Scene.Drag(a, b);
        Scene.Do("wait 2.5");
        // The index of need in "灵盾魔" picks the ring, so a need of "盾" gives index 1 and selects
        // rec2.
        var ring = new[] { Scene.Main.rec1, Scene.Main.rec2, Scene.Main.rec3 }["灵盾魔".IndexOf(need)];
        Assert.Equal(1, ring.localScale.x);
        Assert.False(item.gameObject.activeSelf);
        // The object is fetched before the drag, so it can still be checked after its slot reads
        // "-".
        Assert.Equal(GameObject.Find("mid").transform.position.y, item.transform.position.y);
        Assert.Equal("-", Scene.Item(b));
        Assert.NotEqual(need, Scene.Main.mImage.sprite.name);
    }

    [Fact]
    public void LevelUpRaisesTheLevelAndThunderTakesTheShields()
    {
        Start(0);
        PlayToLevelUp();
        FinishLevelUp();
        Assert.Equal("筑基", Scene.Main.info.text);
        Assert.False(Scene.Main.leijie.activeSelf);
        Assert.All(new[] { Scene.Main.rec1, Scene.Main.rec2, Scene.Main.rec3 }, ring => Assert.Equal(0, ring.localScale.x));
        PlayToLevelUp();
        Assert.Contains(Scene.Slots(), item => item.StartsWith("盾"));
        FinishLevelUp();
        Assert.Equal("金丹", Scene.Main.info.text);
        Assert.True(Scene.Main.leijie.activeSelf);
        Assert.DoesNotContain(Scene.Slots(), item => item.StartsWith("盾"));
        Scene.Do("click Btn_San");
        Assert.All(Scene.Slots(), item => Assert.Equal("-", item));
        PlayToLevelUp();
        // Lv_up is set while the level-up is still running, so FinishLevelUp ends on "渡劫".
        // Engine.Call prints exceptions thrown inside behaviours, so the check on the output
        // catches errors from the last click.
        StaticNums.Lv_up = 9;
        FinishLevelUp();
        Assert.Equal("渡劫", Scene.Main.info.text);
        Scene.Do("click Base_Btn");
        Assert.DoesNotContain("Exception", output.ToString());
    }

    [Fact]
    public void ScatterEmptiesTheSlotsAndLowersTheLevel()
    {
        Start(5);
        Scene.Do("click Btn_San");
        Assert.All(Scene.Slots(), item => Assert.Equal("-", item));
        Assert.Equal("练气", Scene.Main.info.text);
        // After Lv_up is set to 3, a scatter leaves "筑基" rather than the "练气" seen after the first
        // scatter.
        StaticNums.Lv_up = 3;
        Scene.Do("click Btn_San");
        Assert.Equal("筑基", Scene.Main.info.text);
    }

    [Fact]
    public void HelpOpensAndClosesAndBackHidesTheMainPanel()
    {
        Start(0);
        Scene.Do("click Btn_ShuoMing");
        Assert.True(Scene.Main.ShuoMing.activeSelf);
        Scene.Do("click Btn_Close");
        Assert.False(Scene.Main.ShuoMing.activeSelf);
        Scene.Do("click Btn_Return");
        Assert.False(Scene.MainPanel.activeSelf);
    }

    [Fact]
    public void JsonToUnityPrintsTheSecondLevelOrRefusesAMissingFile()
    {
        // Only Scene.Build in the constructor has printed anything at this point, so the whole
        // output is that one line.
        Assert.Equal("筑基", output.ToString().Trim());
        var file = Application.dataPath + "/StreamingAssets/json/修修修修仙.json";
        // The file is renamed so that Build cannot find it. The finally block restores it even
        // when the assertion fails, so the following tests still find the file.
        File.Move(file, file + ".away");
        try
        {
            Scene.Build();
            Assert.EndsWith("无效文件", output.ToString().Trim());
        }
        finally
        {
            File.Move(file + ".away", file);
        }
    }

    [Fact]
    public void EventsReachTheirHandlersUntilDeleted()
    {
        var events = BaseManager<EventManager>.Instance();
        var got = new List<string>();
        Action<object> first = value => got.Add("first " + value);
        events.Add(Enum_Key.RefLvUp, first);
        // The second handler keeps no reference, so only first can be deleted, and the second
        // broadcast reaches the second handler alone.
        events.Add(Enum_Key.RefLvUp, value => got.Add("second " + value));
        events.Broad(Enum_Key.RefLvUp, 1);
        events.Del(Enum_Key.RefLvUp, first);
        events.Broad(Enum_Key.RefLvUp, 2);
        Assert.Equal(new[] { "first 1", "second 1", "second 2" }, got);
        // first was never added under RefAnima, and deleting it there must print the message
        // checked below.
        events.Del(Enum_Key.RefAnima, first);
        Assert.Contains("删了一个空事件", output.ToString());
    }

    [Fact]
    public void StaticNumsJsonGoesThereAndBack()
    {
        var levels = new List<xx_lv> { new xx_lv { id = 1, name = "练气", gl = 10 } };
        var json = StaticNums.toJson(levels);
        Assert.StartsWith("[{", json);
        Assert.Contains("练气", json);
        Assert.Equal("练气", StaticNums.fromJson<List<xx_lv>>(json)[0].name);
        // The JSON literal null gives a null object rather than an exception.
        Assert.Null(StaticNums.fromJson<xx_lvs>("null"));
    }

    [Fact]
    public void RandDrawsFromTheLevelWindow()
    {
        Start(0);
        StaticNums.Lv_up = 6;
        // Start is clicked a second time after Lv_up changes, so all 12 draws are made under level
        // 6 and each must lie between 2 and 6.
        Start(12);
        Assert.All(Scene.Slots(), item => Assert.InRange(int.Parse(item.Split('/')[1]), 2, 6));
    }

    [Fact]
    public void OnlyMergedMoLeavesALowerMo()
    {
        Start(0);
        var blacks = 0;
        for (int round = 0; round < 12; round++)
        {
            Scene.Do("click Btn_San");
            Start(12);
            foreach (var type in new[] { "魔", "灵", "盾" })
            {
                var (a, b) = Pair(item => item.StartsWith(type));
                if (a == 0)
                {
                    continue;
                }
                var expected = Scene.Slots();
                var item = expected[a - 1];
                Scene.Drag(a, b);
                var now = Scene.Slots();
                // When a 魔 source slot still holds its item after the drag, it is expected to stay
                // and blacks counts it; any other source must read "-". The target rises one
                // level, so "灵/01" onto "灵/01" gives "灵/02".
                expected[a - 1] = type == "魔" && now[a - 1] == item ? item : "-";
                expected[b - 1] = type + "/" + (int.Parse(item.Split('/')[1]) + 1).ToString("00");
                blacks += expected[a - 1] == item ? 1 : 0;
                Assert.Equal(expected, now);
            }
        }
        // Across the 12 rounds, each of which begins with a scatter, at least one 魔 merge must
        // have kept its source.
        Assert.True(blacks > 0);
    }
}
