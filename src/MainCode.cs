/*
 * Runs the main board. It reads the level table from a Resources JSON asset into Data, spawns up
 * to twelve items at positions taken from scene buttons, and requests one of three piece kinds at
 * a time, picked at random from the unfilled flags in StaticNums. Items raise events through
 * EventManager: RefAnima writes a changed item back into LQlist, and RefLvUp reacts to a delivered
 * piece. When all three flags are set, timed Invoke calls run RefOn, then DuangDuangDuang, then
 * refSpeed, which spin the rings faster, advance StaticNums.Lv_up and start the next request.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainCode : MonoBehaviour
{

    public Text  info ;


    public Transform par;
    public Transform Canvas;
    public GameObject leijie;//雷劫物体
    public GameObject lei;//雷
    private Button Base_Btn;//生成按钮


    /// <summary>
    /// Slot i shows its item at Poss[i]. There are at most 12 slots, and an item with Lv 0 marks a
    /// free slot that CreateLQ and GetOneBlack reuse.
    /// </summary>
    private List<AniAndCode> LQlist;//执行动画列表
    private GameObject LQ_One;//执行动画物体
    private GameObject Btn;
    private List<Vector3> Poss;//按钮位置
    private Sprite Pic0;
    private Sprite Pic1;
    private Sprite Pic2;
    private Sprite Pic3;
    private Sprite PicUse;
    /// <summary>
    /// Loaded once from Resources and indexed by number: by an item's Lv in OneLQ and by Lv_up + 1
    /// in show.
    /// </summary>
    private object[] PicS;//标签 修 罢 仙 升级图片
    public GameObject ShuoMing;

    public RectTransform rec1;//光圈
    public RectTransform rec2;
    public RectTransform rec3;
    public Button Btn_Out;
    public Button Btn_San;  
    public Button Btn_ShuoMing;
    public Button Btn_Close;
    private xx_lv[] Data;

    /// <summary>
    /// The needs still open, rebuilt on every RefList call.
    /// </summary>
    private List<int> list; //判断列表

    public Image mImage;//缺少物体
    public Image imgIn;//当前物体图片
    /// <summary>
    /// Ring rotation in degrees per frame.
    /// </summary>
    private int speed;
    public GameObject zaozi;







    private void Awake()
    {
        PicS = Resources.LoadAll("UI/数字");
        speed = 1;

        _GL = new List<int>();
        list = new List<int>();
        Btn_Out.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
        });

        Btn_ShuoMing.onClick.AddListener(() =>
        {
            ShuoMing.SetActive(true);
        });
        Btn_Close.onClick.AddListener(() =>
        {
            ShuoMing.SetActive(false); 
        });
        Btn_San.onClick.AddListener(() =>
        {
            DesAll();
        });

        // GetData must run before init, because init calls show, which reads Data and PicS. init
        // must run before RefList, which uses the sprites and the LQlist that init creates.
        FucLei();
        GetData();
        init();

        RefList();
    }
    // Start is called before the first frame update
    void Start()
    {

    }



    // Update is called once per frame
    void Update()
    {
        // Rings turn speed degrees per frame: 1 normally and 4 while a level-up plays, so the
        // visible rate depends on the frame rate.
        rec1.Rotate(0, 0, speed);
        rec2.Rotate(0, 0, speed);
        rec3.Rotate(0, 0, speed);
    }




    //雷
    private void FucLei()
    {
        if (lei.activeSelf)
        {
            lei.SetActive(false);
        }
        else
        {

            lei.SetActive(true);
        }
        // Invoke names the method by string, so this keeps lei toggling every 0.2 seconds;
        // renaming the method stops the loop.
        Invoke("FucLei", 0.2f);
    }






    //刷新列表 获取缺失物体  熔炉
    private void RefList()
    {
        // Collects the needs still open, where 1, 2 and 3 stand for is_o, is_t and is_e. At least
        // one flag is false here, because every caller has either just reset all three or, in
        // RefOn, found them not all set.
        list.Clear();
        if (!StaticNums.is_o)
        {
            list.Add(1);
        }
        if (!StaticNums.is_t)
        {
            list.Add(2);
        }
        if (!StaticNums.is_e)
        {
            list.Add(3);
        }
        // Random.Range with ints excludes the upper bound, so the index is always valid. With is_o
        // set and the others not, list is {2, 3} and either can be picked.
        int index = list[UnityEngine.Random.Range(0, list.Count)];
        StaticNums.needNum = index;
        switch (index)
        {
            case 1:
                mImage.sprite = Pic1;
                break;
            case 2:
                mImage.sprite = Pic2;
                break;
            case 3:
                mImage.sprite = Pic3;
                break;
        }


        // The request picture starts fully transparent and fades in over 3 seconds.
        mImage.color = new Color(1, 1, 1, 0);

        mImage.DOColor(new Color(1, 1, 1, 1), 3.0f);
        // An item already on the board may fit the new request, so the board is scanned at once.
        LvUpFind();
    }







    //初始化游戏
    private void init()
    {
        StaticNums.Lv_up = 1;


        StaticNums.is_e = false;
        StaticNums.is_o = false;
        StaticNums.is_t = false;
        StaticNums.PlayerLV = 1;
        StaticNums.PlayerExp = 0;

        show();

        Pic1 = Resources.Load<Sprite>("UI/灵");
        Pic2 = Resources.Load<Sprite>("UI/盾");
        Pic3 = Resources.Load<Sprite>("UI/魔");
        Pic0 = Resources.Load<Sprite>("UI/水墨外框");
        Poss = new List<Vector3>();

        // Each of btn_1 to btn_12 must be found in the scene, or GetComponent runs on null.
        // Poss[i] then holds the local position of btn_(i+1).
        for (int i = 0; i < 12; i++)
        {
            var index = i + 1;
            var name = "btn_" + index;
            Btn = GameObject.Find(name);
            Poss.Add(Btn.GetComponent<RectTransform>().localPosition);
        }


        LQ_One = Resources.Load<GameObject>("LQBtn");
        // Add combines delegates, so calling init a second time would subscribe both handlers
        // again and each event would then run twice.
        BaseManager<EventManager>.Instance().Add(Enum_Key.RefAnima, ChangeLQlist);
        BaseManager<EventManager>.Instance().Add(Enum_Key.RefLvUp, RefLvUp);
        LQlist = new List<AniAndCode>(12);
        Base_Btn = transform.Find("Base_Btn").GetComponent<Button>();
        Base_Btn.onClick.AddListener(() =>
        {
            CreateLQ();
        });

    }
    /// <summary>
    /// Handler for RefLvUp, which an item raises one second after it is taken in. It grows the ring
    /// for the filled need over one second and hides the request picture; one second later RefOn
    /// decides what comes next.
    /// </summary>
    private void RefLvUp(object L)
    {

        switch (StaticNums.needNum)
        {
            case 1:
                rec1.DOScale(1, 1);
                break;
            case 2:
                rec2.DOScale(1, 1);
                break;

            case 3:
                rec3.DOScale(1, 1);
                break;

        }

        Invoke("RefOn", 1);
        mImage.gameObject.SetActive(false);

    }
    private void RefOn()
    {
        mImage.gameObject.SetActive(true);

        //拼出新的物体
        if (StaticNums.is_o && StaticNums.is_t && StaticNums.is_e)
        {
            mImage.gameObject.SetActive(false);
            zaozi.SetActive(true);

            // Data is zero-based while Lv_up starts at 1, so the current level's row is Lv_up - 1.
            // A shandian value of 1 shows leijie.
            if (Data[StaticNums.Lv_up - 1].shandian == 1)
            {
                leijie.SetActive(true);

            }
            else
            {
                leijie.SetActive(false); 
            }
            Invoke("DuangDuangDuang", 1);
            return;
        }
        else { 
            RefList();

        }


       

    }
    private void DuangDuangDuang()
    {
        // The rings spin four times faster for three seconds before refSpeed completes the
        // level-up.
        speed = 4;//加速
        Invoke("refSpeed", 3);
    }
    private void refSpeed()
    {

        // On a level whose row has shandian 1, every slot holding a type 2 item is emptied: Lv 0
        // frees the slot, and its object is hidden.
        if (Data[StaticNums.Lv_up - 1].shandian == 1)
        {
            for (int i = 0; i < LQlist.Count; i++)
            {

                if (LQlist[i].anima.Type == 2)
                {
                    // AniAndCode is a struct, and LQlist[i] returns a copy, so the whole slot is
                    // replaced instead.
                    LQlist[i] = new AniAndCode
                    {
                        anima = new Anima()
                        {
                            Type = UnityEngine.Random.Range(1, 4),
                            Lv = 0,
                            Index = i,
                        },
                        onelq = LQlist[i].onelq,
                    };
                    LQlist[i].onelq.gameObject.SetActive(false);

                }
            }
        }

        zaozi.SetActive(false);
        mImage.gameObject.SetActive(true);
        speed = 1;

        // Keeps Lv_up within 1 to Data.Length. For example, with 10 rows, 10 + 1 becomes 10 again.
        StaticNums.Lv_up++;
        if (StaticNums.Lv_up > Data.Length)
        {
            StaticNums.Lv_up = Data.Length;
        }
        // Rings return to zero size so RefLvUp can grow each one again in the next round.
        rec1.localScale = Vector3.zero;
        rec2.localScale = Vector3.zero;
        rec3.localScale = Vector3.zero;




        StaticNums.is_e = false;
        StaticNums.is_o = false;
        StaticNums.is_t = false;
        show();
        //下一个列表
        RefList();
    }
    /// <summary>
    /// Looks for an item one level above Lv_up (for example Lv 4 while Lv_up is 3) and passes it to
    /// SetLQ, which takes it in if its type fits needNum. The scan ends at the first item taken,
    /// because SetLQ then returns 1.
    /// </summary>
    private void LvUpFind()
    {
        for (int i = 0; i < LQlist.Count; i++)
        {
            if (LQlist[i].anima.Lv - 1 == StaticNums.Lv_up)
            {
                switch (LQlist[i].anima.Type)
                {
                    case 1:
                        PicUse = Pic1;
                        break;
                    case 2:
                        PicUse = Pic2;
                        break;
                    case 3:
                        PicUse = Pic3;
                        break;
                }
                int use = LQlist[i].onelq.SetLQ(LQlist[i].anima, PicUse, Pic0, PicS);
                if (use == 1)
                {
                    return;
                }
            }
        }
    }
    /// <summary>
    ///随机生成垃圾
    /// </summary>
    private void GetOneBlack(int Lv)
    {
        // Runs after two type 3 items merge, with Lv being the merged level. A level 1 result
        // gives nothing. Otherwise only the first free slot is tried: it gets a type 3 item one
        // level lower with a 3 in 10 chance, since Range(1, 11) yields 1 to 10 and only 8, 9 and
        // 10 pass.
        if (Lv == 1)
        {
            return;
        }
        else
        {
            for (int i = 0; i < LQlist.Count; i++)
            {
                if (LQlist[i].anima.Lv == 0)
                {
                    if(UnityEngine.Random.Range(1,11)>=8)
                    {
                        AAC = new AniAndCode()
                        #region  物体信息
                        {
                            anima = new Anima()
                            {
                                Type = 3,
                                Lv = Lv - 1,
                                Index = i,
                            },

                            onelq = Instantiate(LQ_One, Poss[i], Quaternion.identity, par).GetComponent<OneLQ>(),
                        };
                        #endregion
                        // SetInLqlist runs before the item is stored, so SetLQ may hand it
                        // straight to the current request.
                        SetInLqlist(AAC, i);
                        LQlist[i] = AAC;
                        

                    }

                    return;
                }

            }
        }
    }


    private void show()
    {
        // Lv_up is 1-based: show displays the name in Data[Lv_up - 1] and the picture PicS[Lv_up +
        // 1], so PicS needs at least Lv_up + 2 entries.
        info.text = Data[StaticNums.Lv_up-1].name;
        print(StaticNums.Lv_up);
        imgIn.sprite = (Sprite)PicS[StaticNums.Lv_up+1] ;
    }


    private void GetData()
    {
        TextAsset info = Resources.Load<TextAsset>("json/xiuxiu");
        // xx_lvs is not a list, so fromJson hands the text straight to JsonUtility. _Lvs[n]
        // describes level n + 1.
        Data = StaticNums.fromJson<xx_lvs>(info.text)._Lvs;
    }

    /// <summary>
    /// Destroys every item, empties the board and steps back one level, never below 1. Rings and
    /// flags reset as they do after a level-up, and a new request is drawn.
    /// </summary>
    private void DesAll()
    {
        for (int i = 0; i < LQlist.Count; i++)
        {
            Destroy(LQlist[i].onelq.gameObject);
        }
        LQlist.Clear();


        StaticNums.Lv_up--;
        if (StaticNums.Lv_up < 1)
        {
            StaticNums.Lv_up = 1;
        }
        rec1.localScale = Vector3.zero;
        rec2.localScale = Vector3.zero;
        rec3.localScale = Vector3.zero;

        StaticNums.is_e = false;
        StaticNums.is_o = false;
        StaticNums.is_t = false;

        show();
        //下一个列表
        RefList();

    }


    /// <summary>
    /// 生成新炊具
    /// </summary>
    private void CreateLQ()
    {

        // With all twelve slots in use, the first free slot (Lv 0) gets the new item, and a full
        // board with no free slot creates nothing. Otherwise the item is appended at the next
        // position.
        if (LQlist.Count >= 12)
        {
            for (int i = 0; i < LQlist.Count; i++)
            {
                if (LQlist[i].anima.Lv == 0)
                {
                    AAC = new AniAndCode()
                   #region  物体信息
                    {
                        anima = new Anima()
                        {
                            Type = UnityEngine.Random.Range(1, 4),
                            Lv = Rand() + 1,
                            Index = i,
                        },

                        onelq = Instantiate(LQ_One, Poss[i], Quaternion.identity, par).GetComponent<OneLQ>(),
                    };
                    #endregion
                    SetInLqlist(AAC, i);
                    LQlist[i] = AAC;
                    return;
                }
            }
        }
        else
        {
            // The index, position and list place all equal LQlist.Count before Add, so slot i
            // stays at Poss[i].
            AAC = new AniAndCode()
                   #region  物体信息
            {
                anima = new Anima()
                {
                    Type = UnityEngine.Random.Range(1, 4),
                    Lv = Rand() + 1,
                    Index = LQlist.Count,
                },

                onelq = Instantiate(LQ_One, Poss[LQlist.Count], Quaternion.identity, par).GetComponent<OneLQ>(),
            };
            #endregion
            SetInLqlist(AAC, LQlist.Count);
            LQlist.Add(AAC);
        }
    }





    /// <summary>
    /// Scratch state for Rand and MyRand. AllGl is first the total weight and then a running sum,
    /// CurGl is the drawn value, and OldGl is the previous running sum.
    /// </summary>
    List<int> _GL;
    int AllGl = 0;
    int LessGL = 0;
    int CurGl = 0;
    int OldGl = 0;
    /// <summary>
    /// Picks a zero-based row by weight gl from the unlocked levels, excluding all but the last
    /// five. Example: Lv_up 7 gives AllGl as the gl of rows 0 to 6 and LessGL as the gl of rows 0
    /// and 1, so the result lies between 2 and 6, which is an item of Lv 3 to 7 after the caller
    /// adds 1.
    /// </summary>
    private int Rand()
    {
        _GL.Clear();
        AllGl = 0;
        for (int i = 0; i < StaticNums.Lv_up; i++)
        {
            AllGl += Data[i].gl;
            _GL.Add(Data[i].gl);
        }
        LessGL = 0;
        if (StaticNums.Lv_up - 5 >= 0)
        {
            for (int i = 0; i < StaticNums.Lv_up - 5; i++)
            {
                LessGL += Data[i].gl;
                _GL.Add(Data[i].gl);
            }
        }

        // Random.Range excludes AllGl, so CurGl runs from LessGL + 1 to AllGl - 1. AllGl is then
        // reset to 0 to serve as MyRand's running sum.
        CurGl = UnityEngine.Random.Range(LessGL + 1, AllGl);//第一个数
        AllGl = 0;//第二个数
        return MyRand(0);

    }
    /// <summary>
    /// Walks the rows from index, adding each gl to the running sum, and returns the first row
    /// whose range (previous sum, new sum] contains CurGl. Example: with gl values 10, 5 and 8 and
    /// CurGl 12, row 0 reaches 10, and row 1 covers 11 to 15, so row 1 is returned.
    /// </summary>
    private int MyRand(int index)
    {

        if (index == 0)
        {
            AllGl += Data[index].gl;
            if (CurGl <= AllGl)
            {
                return index;

            }
            else
            {
                return MyRand(++index);
            }
        }
        else
        {
            OldGl = AllGl;
            AllGl += Data[index].gl;
            if (OldGl < CurGl && CurGl <= AllGl)
            {
                return index;
            }
            else
            {
                return MyRand(++index);
            }
        }



    }

    /// <summary>
    /// 放入执行动画列表
    /// </summary>
    /// <param name="aac"></param>
    /// <param name="index"></param>
    private void SetInLqlist(AniAndCode aac, int index)
    {
        // Places the item on its board position and shows it with the sprite for its type; the
        // value SetLQ returns is ignored here. A type outside 1 to 3 keeps whatever PicUse last
        // held.
        aac.onelq.GetComponent<RectTransform>()
            .localPosition = Poss[index];
        switch (aac.anima.Type)
        {
            case 1:
                PicUse = Pic1;
                break;
            case 2:
                PicUse = Pic2;
                break;
            case 3:
                PicUse = Pic3;
                break;
        }
        aac.onelq.SetLQ(aac.anima, PicUse, Pic0, PicS);
    }
    //放置或 刷新动画列表
    private void ChangeLQlist(object lq)
    {
        // Handler for RefAnima. The argument must be a boxed Anima, and its Index selects the
        // slot; show also refreshes the header on every change.
        ani = (Anima)lq;
        show();
        aniac = LQlist[ani.Index];
        // aniac is a copy of the struct, so the updated value must be written back into LQlist, as
        // the code below does.
        aniac.anima = ani;
        switch (ani.Type)
        {
            case 1:
                PicUse = Pic1;
                break;
            case 2:
                PicUse = Pic2;
                break;
            case 3:
                PicUse = Pic3;
                break;
        }
        aniac.onelq.SetLQ(ani, PicUse, Pic0, PicS);
        LQlist[ani.Index] = aniac;

        // OneLQ sets isBlack only between the two broadcasts of a type 3 merge, so this runs for
        // the merged item and not for the emptied one.
        if (StaticNums.isBlack)
        {
            StaticNums.isBlack = false;
            GetOneBlack(ani.Lv);
        }
    }
    private void Destroy()
    {

    }
    private void Close()
    {

    }
    /// <summary>
    /// AAC, aniac and ani are scratch values that each method assigns before reading them.
    /// </summary>
    private AniAndCode AAC;
    private Anima Lq;
    private AniAndCode aniac;
    private Anima ani;
}
