/*
 * Records player inputs, each keyed by the forward distance z at which it happened, to a per-level
 * text file, and replays them. In record mode, Record appends entries and SaveToFile writes one
 * "z,key" line per entry and then clears the list. ReadFromFile loads the same file as a Resources
 * TextAsset, parses it and switches to play mode. Replay is then called repeatedly and fires
 * stored keys in order as the hero reaches each z. All state is static and shared.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
//Z,Key
public class ControlRecorder
{
    public static HeroController controller;
    static List<ControlData> data=new List<ControlData>();
    /// <summary>
    /// Files are saved under the project's Resources/ControlData folder, which is the same path
    /// that Resources.Load reads in ReadFromFile.
    /// </summary>
    static string folder= Application.dataPath + "/Resources/ControlData/";
    /// <summary>
    /// Once ReadFromFile sets play mode, Record and SaveToFile return immediately. Nothing in this
    /// class sets mode back to 0.
    /// </summary>
    static int mode = 0;//0==record,1==play
    /// <summary>
    /// A value of -1 means no playback is active, and Replay does nothing.
    /// </summary>
    static int index = -1;
    static string lvid=string.Empty;

    public static void Record(float z,string key)
    {
        // Inputs at z of 0 or less are dropped.
        if(mode==1||z<=0)
        {
            return;
        }
        if(lvid==string.Empty)
        {
            // The file id is the level id followed by the game type as an int. For example, level
            // 3 with game type 1 gives "31", which becomes ControlData_Level31.txt.
            lvid=string.Concat(GameAttribute.CurLevelID, (int)GameAttribute.gameType);
            Debug.LogError("Recording... lvid="+lvid);
        }
        data.Add(new ControlData(z,key));
    }

    public static void SaveToFile()
    {
        if(mode==1)
        {
            return;
        }
        using (StreamWriter writer=new StreamWriter(folder+"ControlData_Level"+lvid+".txt"))
        {
            for (int i = 0; i < data.Count; i++)
            {
                writer.WriteLine(data[i].Z.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + data[i].Key);
            }
        }
        data.Clear();
        lvid = string.Empty;
    }

    public static void ReadFromFile()
    {
        if (lvid == string.Empty)
        {
            lvid = string.Concat(GameAttribute.CurLevelID, (int)GameAttribute.gameType);
        }
        TextAsset file = Resources.Load<TextAsset>("ControlData/ControlData_Level" + lvid);
        if (file == null)
        {
            Debug.LogError("file not found id=" + lvid);
            // The id is cleared on failure as well, so the next call computes it again from the
            // current level.
            lvid = string.Empty;
            return;
        }
        lvid = string.Empty;
        data.Clear();
        
        // Splitting on both '\n' and '\r' turns CRLF endings into empty entries, which the length
        // check below skips.
        string[] datalines = file.text.Split(new char[] { '\n', '\r' });
        
        for (int i = 0; i < datalines.Length; i++)
        {
            if (datalines[i].Length > 1)
            {
                string[] key = datalines[i].Split(new char[] { ',' });
                // A line without a comma throws here. Z is written and read with a decimal point
                // whatever the culture.
                data.Add(new ControlData(float.Parse(key[0], System.Globalization.CultureInfo.InvariantCulture), key[1]));
            }

        }
        Debug.LogError("Data length" + data.Count);
        index = 0;
        mode = 1;
    }

    public static void Replay()
    {
        if (mode==1 && data.Count>0 &&  index > -1)
        {
            if (index < data.Count)
            {
                // Each call fires at most one entry. Two entries with the same z fire on two
                // consecutive calls.
                if(data[index].Z<=HeroAgent.curHero.heroPos.z)
                {
                    if (controller == null)
                    {
                        controller = HeroAgent.GetCurController();
                    }
                    // An unrecognised key does nothing, but the index still advances past it.
                    switch (data[index].Key)
                    {
                        case "A": controller.TurnLeft();
                            break;
                        case "D": controller.TurnRight();//right
                            break;
                        case "W":
                            controller.Jump();
                            break;
                        case "S": controller.Roll();//down
                            break;
                        case "T": HeroAgent.curHero.ActiveShoot();
                            break;
                    }
                    index++;
                }
            }
            else
            {
                // When every entry has been played, the data is cleared and index returns to -1,
                // so later calls do nothing until the next ReadFromFile.
                data.Clear();
                index = -1;
            }
        }
    }
}

public class ControlData
{
    public float Z;
    public string Key;

    public ControlData(float z, string key)
    {
        this.Z = z;
        this.Key = key;
    }
}
