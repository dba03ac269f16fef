// SQL 文を組み立てる。(string)QueryString.Builder.Select("name").From("t").Where("a=1").And("b=2")
public class QueryString
{
	string sql = string.Empty;

	/// <summary>
	/// Each read makes a fresh builder, so separate chains never share text.
	/// </summary>
	public static QueryString Builder
	{
		get { return new QueryString(); }
	}

	public QueryString Select(string columns)
	{
		return Append("select " + columns);
	}

	public QueryString From(string table)
	{
		return Append(" from " + table);
	}

	public QueryString Where(string condition)
	{
		return Append(" where " + condition);
	}

	public QueryString And(string condition)
	{
		return Append(" and " + condition);
	}

	/// <summary>
	/// Appends in place and returns the same instance so calls chain; parts go in exactly as given,
	/// with no quoting or escaping.
	/// </summary>
	QueryString Append(string part)
	{
		sql += part;
		return this;
	}

	public static explicit operator string(QueryString query)
	{
		return query.sql;
	}
}
