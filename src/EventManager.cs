/*
 * A keyed publish and subscribe hub: handlers added under an Enum_Key are combined into one
 * multicast delegate, and Broad calls them in the order they were added, passing one object
 * argument. MainCode subscribes through the shared instance, and OneLQ items broadcast through it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public enum Enum_Key
{
    RefAnima,
    RefLvUp
}
public class EventManager : BaseManager<EventManager>
{
    public Dictionary<Enum_Key, Action<object>> EventDic;
    public EventManager()
    {
        EventDic = new Dictionary<Enum_Key, Action<object>>();
    }
    public void Add(Enum_Key key, Action<object> fuc)
    {
        if (EventDic.ContainsKey(key))
        {
            EventDic[key] += fuc;
        }
        else
        {
            EventDic[key] = fuc;
        }

    }
    public void Del(Enum_Key key, Action<object> fuc)
    {

        if (EventDic.ContainsKey(key))
        {
            EventDic[key] -= fuc;
        }
        else
        {
            Debug.Log("删了一个空事件");
        }
    }
    public void Clear()
    {
        EventDic.Clear();
    }
    /// <summary>
    /// Broadcasting a key that was never added does nothing.
    /// </summary>
    public void Broad(Enum_Key key, object obj)
    {
        if (EventDic.ContainsKey(key))
        {
            EventDic[key](obj);
        }
    }
}
