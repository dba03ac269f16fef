/*
 * Column names plus rows. AddRow pairs each value with the column at the same position, so values
 * must match Columns in count and order.
 */
using System.Collections.Generic;

public class DataTable
{
  public DataTable()
  {
    Columns = new List<string>();
    Rows = new List<DataRow>();
  }

  public List<string>   Columns { get; set; }
  public List<DataRow>  Rows    { get; set; }

  public DataRow this[int row]
  {
    get
    {
      return Rows[row];
    }
  }

  public void AddRow(object[] values)
  {
    // For example, 3 values for 2 columns throws here before any row is added.
    if(values.Length != Columns.Count)
    {
      throw new System.IndexOutOfRangeException("The number of values in the row must match the number of column");
    }
    DataRow row = new DataRow();
    for(int i = 0; i < values.Length; i++)
    {
      row[Columns[i]] = values[i];
    }
    Rows.Add(row);
  }
}
