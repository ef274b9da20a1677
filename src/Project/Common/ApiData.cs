/*
 * Plain data holder: four public bool flags and a name string start as false and empty, and two
 * WebApiManager responses start null and are read and replaced through pass-through properties
 * with no checks.
 */
namespace Project.Common
{
	public class ApiData
	{
		private WebApiManager.HomeShopResponse homeShopDatas    = null;
		public bool startNoticeFlg          = false;
		public bool loginBonusFlg           = false;
		public bool specialLoginBonusFlg    = false;
		public bool popupMessageFlg         = false;
		private WebApiManager.AuthMigrateChkResponse authMigrateChk = null;

		public string specialLoginBonusName  = "";

		public WebApiManager.HomeShopResponse ishomeShopDatas
		{
			get { return homeShopDatas; }
			set { homeShopDatas = value; }
		}

		public WebApiManager.AuthMigrateChkResponse isAuthMigrateDatas
		{
			get { return authMigrateChk; }
			set { authMigrateChk = value; }
		}
	}
}
