/*
 * Value object for one coop shown in a scroller list, holding the coop's profile, progress and
 * membership fields. Its base-class overrides separate identity from content: IsSameDataSet
 * matches rows by Id alone, Equals compares a fixed subset of fields, and Copy overwrites this
 * instance from another.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public class CoopData : AEnhancedScrollerCellVO<CoopData>
	{
		/// <summary>
		/// The readonly reference means the dictionary itself is never replaced; neither Copy nor
		/// Equals touches its contents.
		/// </summary>
		public readonly Dictionary<int, int> CoopImprovements = new Dictionary<int, int>();
		public long Id;
		public string Name;
		public string Description;
		public string InternalNotice;
		public int FoundTimestamp;
		public long Xp;
		public int Level;
		public int LeagueLevel;
		public string LanguageCode;
		public int RequiredLevel;
		public int MemberCount;
		public int MemberLimit;
		public CoopJoinPolicyType JoinPolicy;
		public List<CoopMember> Members;
		public float DataTimestamp;
		public int ListIndex;

		public override string MiniDebugInfo
		{
			get
			{
				return "CoopData: id = " + Id
				       + ", name = " + Name
				       + ", desc = " + Description
				       + ", language = " + LanguageCode
				       + ", minLevel = " + RequiredLevel
				       + ", memberCount = " + MemberCount
				       + ", memberLimit = " + MemberLimit
				       +", joinPolicy = " + JoinPolicy
				       + ", Xp = " + Xp
				       + ", Level = " + Level
				       + ", LeagueLevel = " + LeagueLevel
					;
			}
		}

		/// <summary>
		/// Two objects with the same Id are treated as the same coop even if every other field
		/// differs; use Equals to compare content.
		/// </summary>
		public override bool IsSameDataSet(CoopData otherVO)
		{
			return this.Id.Equals(otherVO.Id);
		}

		public override bool Equals(CoopData otherVO)
		{
			// JoinPolicy, InternalNotice, Members and CoopImprovements are also left out, so
			// instances that differ only in those fields compare equal.
			return !(otherVO == null
			         || this.ListIndex != otherVO.ListIndex
					 || this.Id != otherVO.Id
			         || this.Xp != otherVO.Xp
			         || this.Level != otherVO.Level
			         || this.LeagueLevel != otherVO.LeagueLevel
			         || this.Name != otherVO.Name
			         || this.Description != otherVO.Description
			         || this.LanguageCode != otherVO.LanguageCode
			         || this.FoundTimestamp != otherVO.FoundTimestamp
			         || this.RequiredLevel != otherVO.RequiredLevel
			         || this.MemberCount != otherVO.MemberCount
			         || this.MemberLimit != otherVO.MemberLimit
					 //don't compare dataTimestamp - we don't care when this data was acquired in the local data
					 );
		}

		public override void Copy(CoopData otherVO)
		{
			this.Id = otherVO.Id;
			this.Name = otherVO.Name;
			this.Description = otherVO.Description;
			this.InternalNotice = otherVO.InternalNotice;
			this.FoundTimestamp = otherVO.FoundTimestamp;
			this.LanguageCode = otherVO.LanguageCode;
			this.RequiredLevel = otherVO.RequiredLevel;
			this.MemberCount = otherVO.MemberCount;
			this.MemberLimit = otherVO.MemberLimit;
			this.JoinPolicy = otherVO.JoinPolicy;
			// The list reference is shared after the copy, so later changes to the list show in
			// both objects. DataTimestamp and CoopImprovements are not copied.
			this.Members = otherVO.Members;
			this.ListIndex = otherVO.ListIndex;
			this.Xp = otherVO.Xp;
			this.Level = otherVO.Level;
			this.LeagueLevel = otherVO.LeagueLevel;
		}
	}
}
