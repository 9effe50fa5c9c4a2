using Obsanex.JsonContracts;

namespace Zallevex.Repository
{
	/// <summary>
	/// A world-boss schedule with the spawn point chosen for the player.
	/// </summary>
	public class NearestWorldBossData
	{
		public float lat;
		public float lng;
		public int enterid;
		public int posid;
		public WorldBossJson data;

		public NearestWorldBossData(float lat, float lng, int enterId, int posId, WorldBossJson data)
		{
			this.lat = lat;
			this.lng = lng;
			this.enterid = enterId;
			this.posid = posId;
			this.data = data;
		}

		public bool IsSameBoss(int scheduleId, int enterId)
		{
			return data.scheduleid == scheduleId && enterid == enterId;
		}
	}
}
