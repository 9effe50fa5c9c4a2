namespace Zallevex.Repository
{
	/// <summary>
	/// The range of world-boss ranks that share one reward amount; 0 means not set yet.
	/// </summary>
	public class RankRewardData
	{
		public int minrank;
		public int maxrank;

		public RankRewardData()
		{
		}
	}
}
