// The engine's part of the game: the scene that the editor would hold, with the LQBtn prefab,
// and the input that the engine turns into clicks and drags, read as typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Static scene state shared by every method below; Build fills these fields, so Do, Click, Drag,
/// ItemAt, Slots and Show must only be called after Build has run once.
/// </summary>
public static class Scene
{
    public static GameObject StartPanel;
    public static GameObject PPSPanel;
    public static GameObject MainPanel;
    public static MainCode Main;
    /// <summary>
    /// Twelve empty markers under MainPanel, one per board position, with index 0 as slot 1; ItemAt
    /// matches items against their local positions and Point aims the pointer at their world
    /// positions.
    /// </summary>
    private static Transform[] slots;

    public static void Build()
    {
        Engine.Reset();
        // Both are reset before anything is created, so calling Build again starts from the same
        // engine and EventManager state as the first time.
        BaseManager<EventManager>.Instance().Clear();
        var canvas = Add("Canvas", null);
        canvas.transform.sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.AddComponent<JsonToUnity>();
        Add("BackLayer", canvas);
        Add("mid", canvas).transform.localPosition = new Vector3(0, 250, 0);

        StartPanel = Add("StartPanel", canvas);
        PPSPanel = Add("PPSPanel", canvas);
        // The PPS and main panels start inactive, so the first Show lists only StartPanel.
        PPSPanel.SetActive(false);
        MainPanel = Add("MainPanel", canvas);
        MainPanel.SetActive(false);
        var start = StartPanel.AddComponent<StartGame>();
        start.Btn_start = Btn("Btn_start", StartPanel);
        start.Btn_PPS = Btn("Btn_PPS", StartPanel);
        start.Btn_Out = Btn("Btn_Out", StartPanel);
        start.Btn_Back = Btn("Btn_Back", PPSPanel);
        start.StartPanel = StartPanel;
        start.PPSPanel = PPSPanel;
        start.MainPanel = MainPanel;

        Main = MainPanel.AddComponent<MainCode>();
        Btn("Base_Btn", MainPanel);
        // The markers are named btn_1 to btn_12, matching the slot numbers used by the drag
        // command.
        slots = Enumerable.Range(0, 12).Select(i => Add("btn_" + (i + 1), MainPanel).transform).ToArray();
        for (int i = 0; i < 12; i++)
        {
            // A grid of 4 columns and 3 rows, 300 apart across and 200 apart down; for example i =
            // 5 (slot 6) gives column 1 and row 1, so (-150, -250), and i = 11 (slot 12) gives
            // (450, -450).
            slots[i].localPosition = new Vector3(-450 + 300 * (i % 4), -50 - 200 * (i / 4), 0);
        }
        Main.Canvas = canvas.transform;
        Main.info = Add("info", MainPanel).AddComponent<Text>();
        Main.mImage = Add("mImage", MainPanel).AddComponent<Image>();
        Main.imgIn = Add("imgIn", MainPanel).AddComponent<Image>();
        // Each ring starts at zero scale, which Show prints as 0.
        Main.rec1 = Ring("rec1");
        Main.rec2 = Ring("rec2");
        Main.rec3 = Ring("rec3");
        Main.leijie = Add("leijie", MainPanel);
        Main.lei = Add("lei", Main.leijie);
        Main.leijie.SetActive(false);
        Main.ShuoMing = Add("ShuoMing", MainPanel);
        Main.Btn_Close = Btn("Btn_Close", Main.ShuoMing);
        Main.ShuoMing.SetActive(false);
        Main.zaozi = Add("zaozi", MainPanel);
        Main.zaozi.SetActive(false);
        Main.par = Add("par", MainPanel).transform;
        // The field Btn_Out gets the object named Btn_Return, so pressing it takes the command
        // click Btn_Return.
        Main.Btn_Out = Btn("Btn_Return", MainPanel);
        Main.Btn_San = Btn("Btn_San", MainPanel);
        Main.Btn_ShuoMing = Btn("Btn_ShuoMing", MainPanel);

        var prefabs = Add("Prefabs", null);
        // The Prefabs parent is inactive, so the LQBtn template under it is never active in the
        // hierarchy.
        prefabs.SetActive(false);
        var lq = Add("LQBtn", prefabs);
        lq.AddComponent<Image>();
        var item = lq.AddComponent<OneLQ>();
        var trigger = lq.AddComponent<EventTrigger>();
        // Each entry names a method by string; the EventTrigger here calls it on the behaviours of
        // the LQBtn object, which include OneLQ.
        trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter, callback = "TouchEnterFuc" });
        trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerExit, callback = "TouchExitFuc" });
        trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerUp, callback = "TouchUpFuc" });
        // In and Num are added first so that they become child 0 and child 1, the indexes Item
        // reads its two sprites from.
        Add("In", lq).AddComponent<Image>();
        Add("Num", lq).AddComponent<Image>();
        Add("Pic", lq);
        item.myText = Add("Text", lq).AddComponent<Text>();
        Resources.prefabs["LQBtn"] = lq;
        Engine.Frame();
    }

    private static GameObject Add(string name, GameObject parent)
    {
        var gameObject = new GameObject(name);
        // A null parent passes null to SetParent, leaving the object at the root.
        gameObject.transform.SetParent(parent?.transform);
        return gameObject;
    }

    private static Button Btn(string name, GameObject parent)
    {
        return Add(name, parent).AddComponent<Button>();
    }

    private static RectTransform Ring(string name)
    {
        var ring = Add(name, MainPanel).transform;
        ring.localScale = Vector3.zero;
        return ring;
    }

    // One typed command, then a frame; returns the answer to a typing slip, or null
    public static string Do(string line)
    {
        // Empty entries are dropped, so repeated or leading spaces between words still parse.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The help text is the default answer, so any shape that matches no branch gets it back: a
        // wrong word count, an unknown verb, an unparsable number, or a slot outside 1 to 12, such
        // as drag 0 5.
        string answer = "commands: click NAME, drag A B (slots 1 to 12), wait SECONDS, quit";
        try
        {
            if (words.Length == 2 && words[0] == "click")
            {
                answer = Click(words[1]);
            }
            else if (words.Length == 3 && words[0] == "drag" && int.TryParse(words[1], out int from) && int.TryParse(words[2], out int to) && from >= 1 && from <= 12 && to >= 1 && to <= 12)
            {
                answer = Drag(from, to);
            }
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            {
                Engine.Run(seconds);
                answer = null;
            }
        }
        catch (Exception e)
        {
            // A failing command prints its exception and gives no answer, and the frame below
            // still runs.
            Console.WriteLine(e);
            answer = null;
        }
        // A frame runs after every command, including ones that only got the help text.
        Engine.Frame();
        return answer;
    }

    public static string Click(string name)
    {
        // Null both when no object has that name and when the object has no Button.
        var button = GameObject.Find(name)?.GetComponent<Button>();
        if (button == null)
        {
            return "no button " + name + " on the screen";
        }
        button.onClick.Invoke();
        return null;
    }

    // What the engine's input sends for a press on slot A, a drag over slot B and a release there
    public static string Drag(int from, int to)
    {
        // Only the starting slot must hold an item; the target slot may be empty.
        var item = ItemAt(from);
        if (item == null)
        {
            return "slot " + from + " is empty";
        }
        var target = ItemAt(to);
        var trigger = item.GetComponent<EventTrigger>();
        var eventData = new PointerEventData();
        // The pointer sequence: enter and begin drag at slot A, move to slot B and drag, leave A's
        // item, enter B's item, release, then end the drag.
        Point(from, eventData);
        trigger.OnPointerEnter(eventData);
        item.OnBeginDrag(eventData);
        Point(to, eventData);
        item.OnDrag(eventData);
        trigger.OnPointerExit(eventData);
        // No enter is sent when slot B is empty or holds the same item, as in drag 3 3.
        if (target != null && target != item)
        {
            target.GetComponent<EventTrigger>().OnPointerEnter(eventData);
        }
        trigger.OnPointerUp(eventData);
        item.OnEndDrag(eventData);
        return null;
    }

    private static void Point(int slot, PointerEventData eventData)
    {
        var position = slots[slot - 1].position;
        // The slot's world position is treated as an offset from the screen centre, so slot 1 at x
        // -450 puts the mouse at Screen.width / 2 - 450.
        Input.mousePosition = new Vector3(Screen.width / 2 + position.x, Screen.height / 2 + position.y, 0);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
    }

    // The active item under par at the slot's position
    public static OneLQ ItemAt(int slot)
    {
        var position = slots[slot - 1].localPosition;
        for (int i = 0; i < Main.par.childCount; i++)
        {
            var child = Main.par.GetChild(i);
            // The first active child of par lying within 1 unit of the marker on both axes counts
            // as the slot's item.
            if (child.gameObject.activeInHierarchy && Math.Abs(child.localPosition.x - position.x) < 1 && Math.Abs(child.localPosition.y - position.y) < 1)
            {
                return child.GetComponent<OneLQ>();
            }
        }
        return null;
    }

    // The sprite names of the item's child 0 and child 1, or - for an empty slot
    public static string Item(int slot)
    {
        var item = ItemAt(slot);
        // A missing sprite gives a null name, which concatenates as an empty string, so an item
        // whose child 1 has no sprite shows as name/ followed by nothing.
        return item == null ? "-" : Sprite(item.transform.GetChild(0)) + "/" + Sprite(item.transform.GetChild(1));
    }

    // Each slot's item, from slot 1 to 12
    public static string[] Slots()
    {
        return Enumerable.Range(1, 12).Select(Item).ToArray();
    }

    private static string Sprite(Component component)
    {
        return component.GetComponent<Image>().sprite?.name;
    }

    public static string Show()
    {
        var screen = new StringBuilder("panels:");
        // Panels are picked by activeSelf, the flag SetActive sets on each panel itself.
        foreach (var panel in new[] { StartPanel, PPSPanel, MainPanel }.Where(p => p.activeSelf))
        {
            screen.Append(" " + panel.name);
        }
        if (MainPanel.activeSelf)
        {
            screen.Append("\ninfo: " + Main.info.text + "  imgIn: " + Sprite(Main.imgIn) + "  mImage: " + Sprite(Main.mImage));
            // The x scale is formatted with at most two decimals: 1 prints 1, 0.5 prints 0.5, and
            // 0.333 prints 0.33.
            screen.Append("\nrings: " + string.Join(" ", new[] { Main.rec1, Main.rec2, Main.rec3 }.Select(r => r.localScale.x.ToString("0.##", CultureInfo.InvariantCulture))));
            screen.Append("\nleijie: " + Main.leijie.activeSelf + "  zaozi: " + Main.zaozi.activeSelf + "  ShuoMing: " + Main.ShuoMing.activeSelf);
            // Slots are printed as number:item pairs, for example 1:a/b 2:-.
            screen.Append("\nslots:" + string.Concat(Slots().Select((item, i) => " " + (i + 1) + ":" + item)));
        }
        return screen.ToString();
    }
}
