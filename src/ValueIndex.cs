// 値(v)とその番号(i)の組 (Select((v, i) => ...) で番号付きで回す時に使う)
public class ValueIndex<T1, T2>
{
	public T1 v;
	public T2 i;

	public ValueIndex(T1 v, T2 i)
	{
		this.v = v;
		this.i = i;
	}
}
