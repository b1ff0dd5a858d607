/*
 * When the scene starts, reads a level table from a JSON file under StreamingAssets in the project
 * data folder and prints the name of its second entry, so the table needs at least two rows. If
 * the file is absent, it prints a message and stops.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class JsonToUnity: MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (!File.Exists(Application.dataPath+"/StreamingAssets/json/修修修修仙.json"))
        {
            print("无效文件");
            return;
        }

        var info = new StreamReader(Application.dataPath + "/StreamingAssets/json/修修修修仙.json");
        if (info == null)
        {
            return;
        }

        print(FromJson<xx_lvs>(info.ReadToEnd())._Lvs[1].name);
    }
    private T FromJson<T>(string json)
    {
        if (json == "null" && typeof(T).IsClass)
        {
            return default;
        }
        if (typeof(T).GetInterface("IList") != null)
        {
            // JsonUtility needs an object at the top level, so a bare array such as [1,2] is
            // wrapped as {"data":[1,2]} and read back through the Pack field.
            json = @"{""data"":{data}}".Replace("{data}", json);
            var pack = JsonUtility.FromJson<Pack<T>>(json);
            return pack.data;
        }
        return JsonUtility.FromJson<T>(json);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private class Pack<T>
    {
        public T data;
    }
}
