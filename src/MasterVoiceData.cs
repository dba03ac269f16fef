/*
 * Holds the static voice file table, keyed by id and loaded from "Voice" data through the shared
 * generic loader.
 */
using System.Collections.Generic;

public class MasterVoiceData : MasterDataBase
{
    public int                  id;
    public string               file;

    public static Dictionary<int, MasterVoiceData>			table;
    public static int[]										id_all = null;

    public static bool Load()
    {
        return Load<MasterVoiceData>( "Voice", ref table, ref id_all );
    }
}
