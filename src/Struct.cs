/*
 * Data types and shared state for the game. JsonUtility reads the xx_lv rows and their xx_lvs
 * wrapper, so public field names must match the JSON keys. StaticNums holds static fields that
 * MainCode and OneLQ read and write instead of passing values, along with JSON helpers that wrap
 * lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class xx_lv
{
    public int id;
    public string name;
    public int lex;
    public int llv;
    public int gl;
    public int shandian;
}

[System.Serializable]
public class xx_lvs
{
    public xx_lv[] _Lvs;

}



public class StaticNums
{
    /// <summary>
    /// The open need, 1 to 3, matching is_o, is_t and is_e in that order.
    /// </summary>
    public static int needNum;
    public static int Lv_up;//当前等级 仙魔修

    public static bool is_o;
    public static bool is_t;
    public static bool is_e;

    public static int PlayerLV; //玩家等级
    public static int PlayerExp; //玩家经验
    public static int LQnum;//初始动画
                              
    public static int Type;//当前放置动画类型
    public static int Lv;//当前放置动画等级

    public static bool isTouch;
    public static bool isBlack;//是否吸取垃圾

    public static Anima StaAnima;
    public static Anima EnterAnima;


  

    public static void SetLQ(int type, int lv)
    {
        Type = type;
        Lv = lv;
    }

    //序列化 转json
    public static string toJson<T>(T obj)
    {
        if (obj == null)
        {
            //仅 类 引用类型数据
            return "null";
        }
        //接口 IList
        if (typeof(T).GetInterface("IList") != null)
        {
            //数组 列表

            string json = JsonUtility.ToJson(new Pack<T>() { data = obj });
            // Strips the wrapper: {"data": is 8 characters and the closing brace is 1, so
            // {"data":[1,2]}, 14 characters long, yields the 5 characters [1,2].
            return json.Substring(8, json.Length - 9);
        }

        return JsonUtility.ToJson(obj);
    }
    public static T fromJson<T>(string json)
    {
        if (json == "null" && typeof(T).IsClass)
        {
            //自定义类是引用类型
            return default;
        }
        //接口 IList
        if (typeof(T).GetInterface("IList") != null)
        {
            //数组 列表
            json = @"{""data"":{data}}".Replace("{data}", json);
            var pack = JsonUtility.FromJson<Pack<T>>(json);
            return pack.data;
        }

        return JsonUtility.FromJson<T>(json);

    }
    //包类
    private class Pack<T>
    {
        public T data;
    }

}


public struct AniAndCode
{
    public Anima anima;
    public OneLQ onelq;
}
/// <summary>
/// A value type: copies taken from lists or fields change only the copy until they are written
/// back.
/// </summary>
public struct Anima
{
    public int Index;//btn 按钮 id
    public int Type;//动画类型
    public int Lv;//动画等级
    
}
