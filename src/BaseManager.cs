/*
 * Creates one shared T per type argument on the first Instance call and returns that same object
 * afterwards.
 */
using UnityEngine;

public class BaseManager<T> where T : new()
{

    public static T instance = default;


    public BaseManager()
    {
    }
    public static T Instance()
    {
        if (instance == null)
        {
            instance = new T();
        }
        return instance;
    }



}
