/*
 * Read-only advisor display data: picture name, header, content and character name, plus an
 * AdvisorChanged callback.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	public interface IAdvisorTeachingVO
	{
		string AdvisorPicName { get; }
		string HeaderText { get;}
		string ContentText { get; }
		string CharacterName { get; }

		Action AdvisorChanged { get; }
	}
}
