/*
 * Wires the menu buttons when the scene starts. Start shows the main panel and leaves the start
 * panel active, PPS swaps the start panel for the PPS panel, Back swaps them back, and Out asks
 * Application.Quit to close the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartGame : MonoBehaviour
{
    public Button Btn_start;
    public Button Btn_PPS;
    public Button Btn_Out;
    public Button Btn_Back;
    public GameObject StartPanel;
    public GameObject MainPanel;
    public GameObject PPSPanel;
    private void Awake()
    {
      
      

    }
    // Start is called before the first frame update
    void Start()
    {
        Btn_start.onClick.AddListener(() =>
        {

            Debug.Log("游戏开始");
            MainPanel.SetActive(true);
        });

        Btn_PPS.onClick.AddListener(() =>
        {

            Debug.Log("小伙伴们");
            StartPanel.SetActive(false);
            PPSPanel.SetActive(true);
        });

        Btn_Back.onClick.AddListener(() =>
        {


            StartPanel.SetActive(true);
            PPSPanel.SetActive(false);
        });

        Btn_Out.onClick.AddListener(() =>
        {
            // Application.Quit has no effect in the editor, so only the log line appears there.
            Application.Quit();
            Debug.Log("游戏结束");
        });
    }

 

    private void OnBtnStart()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
