/*
 * A row whose indexer returns null for a missing column and adds an absent column on set.
 */
using System.Collections.Generic;

public class DataRow : Dictionary<string, object>
{
  public object this[string column]
  {
    get
    {
      return ContainsKey(column) ? base[column] : null;
    }
    set
    {
      if(ContainsKey(column))
      {
        base[column] = value;
      }
      else
      {
        Add(column, value);
      }
    }
  }
}
