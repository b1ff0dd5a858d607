/*
 * Represents one board item: a UI image whose children show its picture and level number and spin
 * every frame. SetLQ sets its Anima data from MainCode and may take the item in toward the current
 * request, tweening it to the object named mid. Dragging moves a clone under BackLayer while the
 * item shrinks to zero, and the touch methods decide merges through StaticNums.isTouch and
 * EnterAnima. Every change goes back to MainCode as a RefAnima or RefLvUp broadcast.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OneLQ : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Text myText;
    private int LQtype;
    private int LQlv;
    private int LQindex;
    private RectTransform cav;
    private float screenToCanvasX;
    private float screenToCanvasY;
    private GameObject objj;
    private GameObject objIn;
    private GameObject objNum;
    private RectTransform m_rt;
    private Vector3 offset;
    private RectTransform rect;
    private RectTransform rectIn;
    private RectTransform rectNum;
    private RectTransform rectPic;
    private Anima anima;
    private Sprite mPic;
    private Image mImage;
    private Image ImgIn;
    private Image ImgNum;
    private Vector3 mScale;
    private object[] mPics;
    private Vector3 newV;

    void Awake()
    {
        mImage = gameObject.GetComponent<Image>();
        m_rt = GameObject.Find("BackLayer").GetComponent<RectTransform>();
        rect = transform.GetComponent<RectTransform>();
        mScale = rect.localScale;

        // Children are read by position: 0 is the inner picture, 1 the level number and 2 another
        // rotating image, so the prefab must keep this order.
        objIn = transform.GetChild(0).gameObject;
        rectPic = transform.GetChild(2).GetComponent<RectTransform>();
        rectIn = objIn.GetComponent<RectTransform>();
        ImgIn = objIn.GetComponent<Image>();
        objNum = transform.GetChild(1).gameObject;
        rectNum = objNum.GetComponent<RectTransform>();
        ImgNum = objNum.GetComponent<Image>();
        cav = GameObject.Find("Canvas").GetComponent<RectTransform>();
        // These ratios convert screen pixels to canvas units. Example: a canvas 1920 wide on a
        // 960-pixel screen gives 2, so mouse x 480 maps to 960.
        screenToCanvasX = cav.sizeDelta.x / Screen.width;
        screenToCanvasY = cav.sizeDelta.y / Screen.height;
    }
    // Start is called before the first frame update
    void Start()
    {

    }


    private void UseAnima(Anima ani)
    {

        if (ani.Index == anima.Index)
        {
            anima = ani;
            RefAnimaShow();
        }
    }

    private void RefAnimaShow()
    {
        // Type 0 marks an empty slot: the object is hidden, and ShanChu runs shortly after to
        // restore scale and remove any drag clone.
        if (anima.Type == 0)//没有东西
        {

            gameObject.SetActive(false);
            Invoke("ShanChu", 0.1f);
        }
        else
        {
            gameObject.SetActive(true);

        }
        switch (anima.Type)
        {
            case 1:
                myText.text = "LV:"+anima.Lv;
                break;
            case 2:
                myText.text = "LV:" + anima.Lv;
                break;
            case 3:
                myText.text = "LV:" + anima.Lv;
                break;
        }

      
        myText.text = "";
        ImgIn.sprite = mPic;
        // Level 0 shows no number. Otherwise mPics[Lv] is used, so PicS needs more entries than
        // the highest level.
        if (anima.Lv!= 0)
        {
            ImgNum.sprite = (Sprite)mPics[anima.Lv];

        }
       

    }
    /// <summary>
    /// Checks whether the item answers the current request, then stores the data and refreshes the
    /// display. A match must be one level above Lv_up (for example Lv 3 while Lv_up is 2). Type 1
    /// fills whichever need needNum names, while types 2 and 3 fill only need 2 or 3. A taken item
    /// sets its flag at once, so no second item fills that need, then flies to mid and returns 1;
    /// anything else returns 0.
    /// </summary>
    public int SetLQ(Anima LQ, Sprite pic, Sprite PicOut,object[] PicS)
    {
        mPics = PicS;
        int num = 0;
        if (LQ.Lv - 1 == StaticNums.Lv_up)
        {
            switch (LQ.Type)
            {
                case 1:
                    // Reads the flag of the current need: is_o for 1, is_t for 2, and is_e for any
                    // other value.
                    if (StaticNums.needNum == 1 ? StaticNums.is_o : StaticNums.needNum == 2 ? StaticNums.is_t : StaticNums.is_e)
                    {
                        break;
                    }
                    switch (StaticNums.needNum)
                    {
                        case 1:
                            StaticNums.is_o = true;
                            break;
                        case 2:
                            StaticNums.is_t = true;
                            break;
                        case 3:
                            StaticNums.is_e = true;
                            break;
                    }
                    MoveIn();
                    // One second later, as the tween ends, RefLvUp is raised, and UseSelf,
                    // scheduled by MoveIn, empties this slot.
                    Invoke("Reflv", 1);
                    num = 1;
                    break;
                case 2:
                    if (!StaticNums.is_t && StaticNums.needNum == 2)
                    {
                        StaticNums.is_t = true;
                        MoveIn();
                        Invoke("Reflv", 1);
                        num = 1;
                    }
                    break;

                case 3:
                    if (!StaticNums.is_e && StaticNums.needNum == 3)
                    {
                        StaticNums.is_e = true;
                        MoveIn();
                        Invoke("Reflv", 1);
                        num = 1;
                    }
                    break;
            }

        }
        mImage.sprite = PicOut;
        this.anima = LQ;
        mPic = pic;
        RefAnimaShow();
        return num;
    }
    private void Reflv()
    {
        BaseManager<EventManager>.Instance().Broad(Enum_Key.RefLvUp, null);

    }
    public void MoveIn()
    {
        // Moves to the object named mid and shrinks to nothing over one second. That object must
        // exist when this runs.
        transform.DOMove(GameObject.Find("mid").transform.position, 1.0f);
        transform.DOScale(Vector3.zero, 1.0f).SetEase(Ease.InCubic);
        Invoke("UseSelf", 1);



    }

    // Update is called once per frame
    void Update()
    {
        // Each frame the item turns 1 degree one way, while its children turn the other way at 1
        // and 1.5 degrees.
        rect.Rotate(0, 0, 1);
        rectPic.Rotate(0, 0, -1);
        rectNum.Rotate(0, 0, -1);
        rectIn.Rotate(0, 0, -1.5f);
    }

    #region 拖拽
    public void OnBeginDrag(PointerEventData eventData)
    {
        StaticNums.SetLQ(LQtype, LQlv);
        StaticNums.StaAnima = this.anima;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out offset);
        objj = Instantiate(transform.gameObject, m_rt);
        // The clone must not catch raycasts, so pointer events during the drag reach the items
        // underneath it.
        objj.GetComponent<Image>().raycastTarget = false;
        objj.layer = 9;
        Destroy(objj.GetComponent<EventTrigger>());
        newV = Input.mousePosition;
        newV.x = newV.x * screenToCanvasX;
        newV.y = newV.y * screenToCanvasY;
        // offset is the pointer position in canvas units at drag start, so the clone follows the
        // pointer's movement from that point.
        offset = newV;
        // The original shrinks to zero while its clone is dragged; ShanChu restores the saved
        // scale.
        rect.localScale = Vector3.zero;
        objj.transform.GetComponent<RectTransform>().localPosition = rect.localPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {



        if (objj != null)
        {
            newV = Input.mousePosition;
            newV.x = newV.x * screenToCanvasX;
            newV.y = newV.y * screenToCanvasY;
            // Example: a pointer moving from (500, 300) to (560, 340) in canvas units shifts the
            // clone by (60, 40) from the item's own position.
            objj.transform.GetComponent<RectTransform>().localPosition = newV - offset + rect.localPosition;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {

        if (objj != null)
        {
            objj.SetActive(false);
            // The clone is hidden at once; after 0.1 seconds it is destroyed and the original's
            // scale is restored.
            Invoke("ShanChu", 0.1f);
        }

    }
    private void ShanChu()
    {
        rect.localScale = mScale;
        if (objj != null)
        {
            Destroy(objj.gameObject);
        }
    }
    #endregion
    /// <summary>
    /// This item is the source, and EnterAnima, the last item the pointer entered, is the target.
    /// Two different items of the same type and level merge: for example, two type 2 items at Lv 3
    /// leave this slot empty and the target at Lv 4.
    /// </summary>
    public void TouchUpFuc()
    {

        mAnima = StaticNums.EnterAnima;



        if (StaticNums.isTouch && mAnima.Index != anima.Index && mAnima.Type == anima.Type && mAnima.Lv == anima.Lv)
        {



            anima.Lv = 0;
            anima.Type = 0;
            // The emptied source is broadcast first and isBlack is set only afterwards, so only
            // the merged target's broadcast leads MainCode to call GetOneBlack.
            BaseManager<EventManager>.Instance().Broad(Enum_Key.RefAnima, anima);
            if (mAnima.Type == 3)
            {
                StaticNums.isBlack = true;

            }

            // mAnima is a struct copy, so the higher level reaches the target only through this
            // broadcast, which MainCode writes into the slot and passes to the target's SetLQ.
            mAnima.Lv += 1;
            BaseManager<EventManager>.Instance().Broad(Enum_Key.RefAnima, mAnima);

            RefAnimaShow();

        }
    }
    private void UseSelf()
    {

        // Runs one second after MoveIn. Clearing the data and broadcasting it also frees this slot
        // in MainCode.
        anima.Lv = 0;
        anima.Type = 0;
        BaseManager<EventManager>.Instance().Broad(Enum_Key.RefAnima, anima);
        RefAnimaShow();
    }

    public void TouchEnterFuc()
    {

        // Records the item under the pointer so TouchUpFuc can read it as the merge target.
        StaticNums.isTouch = true;
        StaticNums.EnterAnima = anima;
    }
    public void TouchExitFuc()
    {
        StaticNums.isTouch = false;
    }

    private Anima mAnima;
}
