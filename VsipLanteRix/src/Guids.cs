/*
 * Static Guid constants identifying the package and its command set; the private constructors keep
 * both holder classes from being instantiated externally.
 */
using System;

namespace Vsip.LanteRix
{
	class GuidList
	{
		private GuidList()
		{
		}

		/// <summary>
		/// Same value as the GuidAttribute on the LanteRix package class.
		/// </summary>
		public static readonly Guid guidLanteRixPkg = new Guid("{1b452ab2-5afb-4ef8-8b64-bcdc7194448d}");
		public static readonly Guid guidLanteRixCmdSet = new Guid("{F5A0CA4B-CA78-4984-A9E8-C383ECA370B4}");   // this project has this GUID
    };

	class StringsId
	{
		private StringsId()
		{
		}
	}
}
