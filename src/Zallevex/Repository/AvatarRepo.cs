/*
 * Splits avatar rows by gender into two pairs of maps, each keyed by part and then by colour id,
 * with one map holding the material path and the other the icon colour. Any gender other than MALE
 * is filed under the female maps. Init fills all four; the getters read the material-path maps or
 * hand out an icon-colour map whole.
 */
using UnityEngine;
using Obsanex.JsonContracts;
using System.Collections.Generic;
using Zallevex.Common;
using System.Linq;

namespace Zallevex.Repository
{
	public static class AvatarRepo
	{
		public static Dictionary<PartType, Dictionary<int, string>> mMaleAvatarColorByPart = new Dictionary<PartType, Dictionary<int, string>>();
		public static Dictionary<PartType, Dictionary<int, string>> mFemaleAvatarColorByPart = new Dictionary<PartType, Dictionary<int, string>>();
		public static Dictionary<PartType, Dictionary<int, string>> mMaleIconColorByPart = new Dictionary<PartType, Dictionary<int, string>>();
		public static Dictionary<PartType, Dictionary<int, string>> mFemaleIconColorByPart = new Dictionary<PartType, Dictionary<int, string>>();

		public static void Init(GameDBRepo gameData)
		{
			mMaleAvatarColorByPart.Clear();
			mFemaleAvatarColorByPart.Clear();
			mMaleIconColorByPart.Clear();
			mFemaleIconColorByPart.Clear();

			foreach (KeyValuePair<int, AvatarJson> data in gameData.Avatar)
			{
				AvatarJson avatarJson = data.Value;

				if (AvatarGender.MALE == avatarJson.gendertype)
				{
					if (mMaleAvatarColorByPart.ContainsKey(avatarJson.parttype))
					{
						// Dictionary.Add throws when a colour id repeats within the same gender
						// and part, which stops Init part way.
						mMaleAvatarColorByPart[avatarJson.parttype].Add(avatarJson.colorid, avatarJson.path);
					}
					else
					{
						mMaleAvatarColorByPart.Add(avatarJson.parttype, new Dictionary<int, string>
						{
							{avatarJson.colorid, avatarJson.path}
						});
					}

					if (mMaleIconColorByPart.ContainsKey(avatarJson.parttype))
					{
						mMaleIconColorByPart[avatarJson.parttype].Add(avatarJson.colorid, avatarJson.iconcolor);
					}
					else
					{
						mMaleIconColorByPart.Add(avatarJson.parttype, new Dictionary<int, string>
						{
							{avatarJson.colorid, avatarJson.iconcolor}
						});
					}
				}
				else
				{
					if (mFemaleAvatarColorByPart.ContainsKey(avatarJson.parttype))
					{
						mFemaleAvatarColorByPart[avatarJson.parttype].Add(avatarJson.colorid, avatarJson.path);
					}
					else
					{
						mFemaleAvatarColorByPart.Add(avatarJson.parttype, new Dictionary<int, string>
						{
							{avatarJson.colorid, avatarJson.path}
						});
					}

					if (mFemaleIconColorByPart.ContainsKey(avatarJson.parttype))
					{
						mFemaleIconColorByPart[avatarJson.parttype].Add(avatarJson.colorid, avatarJson.iconcolor);
					}
					else
					{
						mFemaleIconColorByPart.Add(avatarJson.parttype, new Dictionary<int, string>
						{
							{avatarJson.colorid, avatarJson.iconcolor}
						});
					}
				}
			}
		}

		/// <summary>
		/// Returns a new dictionary ordered by colour id, or an empty one when the part is unknown;
		/// the stored map is never handed out.
		/// </summary>
		public static Dictionary<int, string> GetMaterialPathList(AvatarGender gender, PartType parttype)
		{
			Dictionary<int, string> dataset = new Dictionary<int, string>();

			if (AvatarGender.MALE == gender)
			{
				// TryGetValue overwrites the initial dictionary and leaves null on a miss, which
				// the check below turns into an empty result.
				mMaleAvatarColorByPart.TryGetValue(parttype, out dataset);
			}
			else
			{
				mFemaleAvatarColorByPart.TryGetValue(parttype, out dataset);
			}

			if (dataset == null)
				return new Dictionary<int, string>();

			// The copy is built in ascending colour id, so stored ids 3, 1, 2 come back as 1, 2,
			// 3.
			return dataset.OrderBy(key => key.Key).ToDictionary(x => x.Key, x => x.Value);
		}

		public static string GetMaterialPath(AvatarGender gender, PartType parttype, int color)
		{
			string path = string.Empty;
			// Indexing throws KeyNotFoundException when the part has no entries for that gender.
			Dictionary<int, string> dataset = AvatarGender.MALE == gender ? mMaleAvatarColorByPart[parttype] : mFemaleAvatarColorByPart[parttype];

			// On a missing colour id TryGetValue sets path to null, so the result is null rather
			// than the empty string set above.
			dataset.TryGetValue(color, out path);

			return path;
		}

		public static Dictionary<PartType, Dictionary<int, string>> GetIconColorList(AvatarGender gender)
		{
			if (AvatarGender.MALE == gender)
			{
				// Returns the live map, not a copy.
				return mMaleIconColorByPart;
			}

			return mFemaleIconColorByPart;
		}
	}
}
