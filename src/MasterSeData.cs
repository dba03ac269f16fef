/*
 * Holds the static sound effect table, loaded from "Se" data by the shared loader.
 */
using System.Collections.Generic;

public class MasterSeData : MasterDataBase
{
    public int      id;
    public string   file;

    public static Dictionary<int, MasterSeData>	table;
    public static int[]							id_all = null;

    public static bool Load()
    {
        // The table and id array are passed by ref so that the generic loader can assign this
        // class's own static fields.
        return Load<MasterSeData>( "Se", ref table, ref id_all );
    }
}
