namespace Goth
{
	/// <summary>
	/// One objective of a level; each met objective earns a star at the end.
	/// </summary>
	public interface ISubObjective
	{
		bool IsCompleted();

		string GetTargetString();
	}
}
