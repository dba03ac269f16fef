/*
 * Describes one skill: its name, cost, side, target type, anime and process numbers, float
 * parameters and description text. It also keeps a static table loaded from "Skill" data.
 */
using System.Collections.Generic;

public class MasterSkillData : MasterDataBase
{
    public int                  id;
    public string               name;
    public int                  cost;
    public int                  side;
    public int                  target_type;
    public int                  anime;
    public int                  process;
    public float[]              data;
    public string               description;

    public static Dictionary<int, MasterSkillData>			table;
    public static int[]										id_all = null;

    public static bool Load()
    {
        return Load<MasterSkillData>( "Skill", ref table, ref id_all );
    }
}
