// The ids of the app's resources, as aapt numbers them (0x7fTTNNNN) and a Xamarin project keeps them.
namespace WormsZone
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int s1 = 2130837504;
			public const int s4 = 2130837505;
			public const int s5 = 2130837506;
			public const int s6 = 2130837507;
		}

		public partial class Layout
		{
			public const int activity_main = 2130903040;
			public const int items = 2130903041;
			public const int mylistview = 2130903042;
		}

		public partial class String
		{
			public const int app_name = 2130968576;
			public const int interstitial_ad_unit_id = 2130968577;
			public const int interstitial_full_screen = 2130968578;
		}

		public partial class Style
		{
			public const int AppTheme = 2131034112;
		}

		public partial class Id
		{
			public const int av = 2131099648;
			public const int fab = 2131099649;
			public const int iconapp = 2131099650;
			public const int mylistview_listview = 2131099651;
			public const int progressBar1 = 2131099652;
			public const int txtname = 2131099653;
			public const int wvMain = 2131099654;
		}
	}
}
