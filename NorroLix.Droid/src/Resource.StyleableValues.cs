#pragma warning disable 1591

namespace NorroLix.Droid
{
	public partial class Resource
	{
		public partial class Styleable
		{
			/// <summary>
			/// Runs once, before the first use of any Styleable member, so every array is assigned
			/// before code reads one.
			/// </summary>
			static Styleable ()
			{
				// 29 ids, all from the app package: a run from 0x7f010024 to 0x7f010040 with
				// 0x7f010025 absent, then 0x7f01008b at index 28.
				ActionBar = new int[] {
						0x7f010024,
						0x7f010026,
						0x7f010027,
						0x7f010028,
						0x7f010029,
						0x7f01002a,
						0x7f01002b,
						0x7f01002c,
						0x7f01002d,
						0x7f01002e,
						0x7f01002f,
						0x7f010030,
						0x7f010031,
						0x7f010032,
						0x7f010033,
						0x7f010034,
						0x7f010035,
						0x7f010036,
						0x7f010037,
						0x7f010038,
						0x7f010039,
						0x7f01003a,
						0x7f01003b,
						0x7f01003c,
						0x7f01003d,
						0x7f01003e,
						0x7f01003f,
						0x7f010040,
						0x7f01008b};
				
				// A single framework id at index 0; the same id opens CoordinatorLayout_Layout and
				// LinearLayoutCompat_Layout.
				ActionBarLayout = new int[] {
						0x010100b3};
				
				// A single framework id that is also the first entry of CardView and
				// MediaRouteButton.
				ActionMenuItemView = new int[] {
						0x0101013f};
				
				// Six app ids, each but the last also in ActionBar; for example 0x7f01002a sits at
				// index 1 here but index 5 in ActionBar, so the same attribute is read at
				// different TypedArray indices depending on the array passed.
				ActionMode = new int[] {
						0x7f010024,
						0x7f01002a,
						0x7f01002b,
						0x7f01002f,
						0x7f010031,
						0x7f010041};
				
				ActivityChooserView = new int[] {
						0x7f010042,
						0x7f010043};
				
				// One framework id at index 0 followed by seven consecutive app ids.
				AlertDialog = new int[] {
						0x010100f2,
						0x7f010044,
						0x7f010045,
						0x7f010046,
						0x7f010047,
						0x7f010048,
						0x7f010049,
						0x7f01004a};
				
				// The same six framework ids, in the same order, as StateListDrawable.
				AnimatedStateListDrawableCompat = new int[] {
						0x0101011c,
						0x01010194,
						0x01010195,
						0x01010196,
						0x0101030c,
						0x0101030d};
				
				// Two framework ids; 0x01010199 at index 1 is also StateListDrawableItem's only
				// entry and AnimatedStateListDrawableTransition's first.
				AnimatedStateListDrawableItem = new int[] {
						0x010100d0,
						0x01010199};
				
				AnimatedStateListDrawableTransition = new int[] {
						0x01010199,
						0x01010449,
						0x0101044a,
						0x0101044b};
				
				// Three framework ids then three app ids; 0x7f01003f at index 3 recurs in
				// ActionBar, BottomNavigationView, FloatingActionButton, NavigationView and
				// SnackbarLayout.
				AppBarLayout = new int[] {
						0x010100d4,
						0x0101048f,
						0x01010540,
						0x7f01003f,
						0x7f01013f,
						0x7f010140};
				
				AppBarLayoutStates = new int[] {
						0x7f010141,
						0x7f010142,
						0x7f010143,
						0x7f010144};
				
				AppBarLayout_Layout = new int[] {
						0x7f010145,
						0x7f010146};
				
				// One framework id at index 0, then three consecutive app ids at indices 1 to 3.
				AppCompatImageView = new int[] {
						0x01010119,
						0x7f01004b,
						0x7f01004c,
						0x7f01004d};
				
				// Same shape as AppCompatImageView: one framework id, then three consecutive app
				// ids.
				AppCompatSeekBar = new int[] {
						0x01010142,
						0x7f01004e,
						0x7f01004f,
						0x7f010050};
				
				// Seven framework ids and no app id.
				AppCompatTextHelper = new int[] {
						0x01010034,
						0x0101016d,
						0x0101016e,
						0x0101016f,
						0x01010170,
						0x01010392,
						0x01010393};
				
				// Framework id 0x01010034 at index 0, then ten consecutive app ids; 0x7f010051 and
				// 0x7f010057 are also the last two entries of TextAppearance.
				AppCompatTextView = new int[] {
						0x01010034,
						0x7f010051,
						0x7f010052,
						0x7f010053,
						0x7f010054,
						0x7f010055,
						0x7f010056,
						0x7f010057,
						0x7f010058,
						0x7f010059,
						0x7f01005a};
				
				// 121 ids: two framework ids at indices 0 and 1, then an unbroken run of app ids
				// from 0x7f01005b to 0x7f0100d1 at indices 2 to 120.
				AppCompatTheme = new int[] {
						0x01010057,
						0x010100ae,
						0x7f01005b,
						0x7f01005c,
						0x7f01005d,
						0x7f01005e,
						0x7f01005f,
						0x7f010060,
						0x7f010061,
						0x7f010062,
						0x7f010063,
						0x7f010064,
						0x7f010065,
						0x7f010066,
						0x7f010067,
						0x7f010068,
						0x7f010069,
						0x7f01006a,
						0x7f01006b,
						0x7f01006c,
						0x7f01006d,
						0x7f01006e,
						0x7f01006f,
						0x7f010070,
						0x7f010071,
						0x7f010072,
						0x7f010073,
						0x7f010074,
						0x7f010075,
						0x7f010076,
						0x7f010077,
						0x7f010078,
						0x7f010079,
						0x7f01007a,
						0x7f01007b,
						0x7f01007c,
						0x7f01007d,
						0x7f01007e,
						0x7f01007f,
						0x7f010080,
						0x7f010081,
						0x7f010082,
						0x7f010083,
						0x7f010084,
						0x7f010085,
						0x7f010086,
						0x7f010087,
						0x7f010088,
						0x7f010089,
						0x7f01008a,
						0x7f01008b,
						0x7f01008c,
						0x7f01008d,
						0x7f01008e,
						0x7f01008f,
						0x7f010090,
						0x7f010091,
						0x7f010092,
						0x7f010093,
						0x7f010094,
						0x7f010095,
						0x7f010096,
						0x7f010097,
						0x7f010098,
						0x7f010099,
						0x7f01009a,
						0x7f01009b,
						0x7f01009c,
						0x7f01009d,
						0x7f01009e,
						0x7f01009f,
						0x7f0100a0,
						0x7f0100a1,
						0x7f0100a2,
						0x7f0100a3,
						0x7f0100a4,
						0x7f0100a5,
						0x7f0100a6,
						0x7f0100a7,
						0x7f0100a8,
						0x7f0100a9,
						0x7f0100aa,
						0x7f0100ab,
						0x7f0100ac,
						0x7f0100ad,
						0x7f0100ae,
						0x7f0100af,
						0x7f0100b0,
						0x7f0100b1,
						0x7f0100b2,
						0x7f0100b3,
						0x7f0100b4,
						0x7f0100b5,
						0x7f0100b6,
						0x7f0100b7,
						0x7f0100b8,
						0x7f0100b9,
						0x7f0100ba,
						0x7f0100bb,
						0x7f0100bc,
						0x7f0100bd,
						0x7f0100be,
						0x7f0100bf,
						0x7f0100c0,
						0x7f0100c1,
						0x7f0100c2,
						0x7f0100c3,
						0x7f0100c4,
						0x7f0100c5,
						0x7f0100c6,
						0x7f0100c7,
						0x7f0100c8,
						0x7f0100c9,
						0x7f0100ca,
						0x7f0100cb,
						0x7f0100cc,
						0x7f0100cd,
						0x7f0100ce,
						0x7f0100cf,
						0x7f0100d0,
						0x7f0100d1};
				
				BottomAppBar = new int[] {
						0x7f01011c,
						0x7f010147,
						0x7f010148,
						0x7f010149,
						0x7f01014a,
						0x7f01014b};
				
				BottomNavigationView = new int[] {
						0x7f01003f,
						0x7f01014c,
						0x7f01014d,
						0x7f01014e,
						0x7f01014f,
						0x7f010150,
						0x7f010194,
						0x7f010195,
						0x7f010196,
						0x7f010197};
				
				BottomSheetBehavior_Layout = new int[] {
						0x7f010151,
						0x7f010152,
						0x7f010153,
						0x7f010154};
				
				// One app id, 0x7f0100d2, the id right after the last entry of AppCompatTheme.
				ButtonBarLayout = new int[] {
						0x7f0100d2};
				
				// 13 ids: two framework ids, then eleven consecutive app ids from 0x7f010018 to
				// 0x7f010022.
				CardView = new int[] {
						0x0101013f,
						0x01010140,
						0x7f010018,
						0x7f010019,
						0x7f01001a,
						0x7f01001b,
						0x7f01001c,
						0x7f01001d,
						0x7f01001e,
						0x7f01001f,
						0x7f010020,
						0x7f010021,
						0x7f010022};
				
				// 34 ids: five framework ids, then app ids; 0x7f0100f4 at index 5 is also in
				// SearchView.
				Chip = new int[] {
						0x01010034,
						0x010100ab,
						0x0101011f,
						0x0101014f,
						0x010101e5,
						0x7f0100f4,
						0x7f010127,
						0x7f01012b,
						0x7f01012d,
						0x7f010155,
						0x7f010156,
						0x7f010157,
						0x7f010158,
						0x7f010159,
						0x7f01015a,
						0x7f01015b,
						0x7f01015c,
						0x7f01015d,
						0x7f01015e,
						0x7f01015f,
						0x7f010160,
						0x7f010161,
						0x7f010162,
						0x7f010163,
						0x7f010164,
						0x7f010165,
						0x7f010166,
						0x7f010167,
						0x7f010168,
						0x7f010169,
						0x7f01016a,
						0x7f01016b,
						0x7f01016c,
						0x7f01016d};
				
				ChipGroup = new int[] {
						0x7f01016e,
						0x7f01016f,
						0x7f010170,
						0x7f010171,
						0x7f010172,
						0x7f010173};
				
				// 16 app ids; the first, 0x7f010026, is shared with ActionBar and Toolbar.
				CollapsingToolbarLayout = new int[] {
						0x7f010026,
						0x7f010174,
						0x7f010175,
						0x7f010176,
						0x7f010177,
						0x7f010178,
						0x7f010179,
						0x7f01017a,
						0x7f01017b,
						0x7f01017c,
						0x7f01017d,
						0x7f01017e,
						0x7f01017f,
						0x7f010180,
						0x7f010181,
						0x7f010182};
				
				CollapsingToolbarLayout_Layout = new int[] {
						0x7f010183,
						0x7f010184};
				
				ColorStateListItem = new int[] {
						0x010101a5,
						0x0101031f,
						0x7f0101df};
				
				CompoundButton = new int[] {
						0x01010107,
						0x7f0100d3,
						0x7f0100d4};
				
				CoordinatorLayout = new int[] {
						0x7f0101d7,
						0x7f0101d8};
				
				// One framework id at index 0, then six consecutive app ids.
				CoordinatorLayout_Layout = new int[] {
						0x010100b3,
						0x7f0101d9,
						0x7f0101da,
						0x7f0101db,
						0x7f0101dc,
						0x7f0101dd,
						0x7f0101de};
				
				DesignTheme = new int[] {
						0x7f010120,
						0x7f010121};
				
				DrawerArrowToggle = new int[] {
						0x7f0100d5,
						0x7f0100d6,
						0x7f0100d7,
						0x7f0100d8,
						0x7f0100d9,
						0x7f0100da,
						0x7f0100db,
						0x7f0100dc};
				
				// 13 ids, all from the app package.
				FloatingActionButton = new int[] {
						0x7f01003f,
						0x7f01011c,
						0x7f01011d,
						0x7f010127,
						0x7f01012b,
						0x7f01012d,
						0x7f010185,
						0x7f010186,
						0x7f010187,
						0x7f010188,
						0x7f010189,
						0x7f01018a,
						0x7f01018b};
				
				FloatingActionButton_Behavior_Layout = new int[] {
						0x7f01018c};
				
				FlowLayout = new int[] {
						0x7f01018d,
						0x7f01018e};
				
				// Six consecutive app ids and no framework id.
				FontFamily = new int[] {
						0x7f0101e0,
						0x7f0101e1,
						0x7f0101e2,
						0x7f0101e3,
						0x7f0101e4,
						0x7f0101e5};
				
				// Five framework ids at indices 0 to 4, then five consecutive app ids.
				FontFamilyFont = new int[] {
						0x01010532,
						0x01010533,
						0x0101053f,
						0x0101056f,
						0x01010570,
						0x7f0101e6,
						0x7f0101e7,
						0x7f0101e8,
						0x7f0101e9,
						0x7f0101ea};
				
				ForegroundLinearLayout = new int[] {
						0x01010109,
						0x01010200,
						0x7f01018f};
				
				// Twelve framework ids and no app id.
				GradientColor = new int[] {
						0x0101019d,
						0x0101019e,
						0x010101a1,
						0x010101a2,
						0x010101a3,
						0x010101a4,
						0x01010201,
						0x0101020b,
						0x01010510,
						0x01010511,
						0x01010512,
						0x01010513};
				
				GradientColorItem = new int[] {
						0x010101a5,
						0x01010514};
				
				LinearLayoutCompat = new int[] {
						0x010100af,
						0x010100c4,
						0x01010126,
						0x01010127,
						0x01010128,
						0x7f01002e,
						0x7f0100dd,
						0x7f0100de,
						0x7f0100df};
				
				LinearLayoutCompat_Layout = new int[] {
						0x010100b3,
						0x010100f4,
						0x010100f5,
						0x01010181};
				
				ListPopupWindow = new int[] {
						0x010102ac,
						0x010102ad};
				
				// 16 ids: four framework ids, then twelve app ids; 0x7f01012e and 0x7f01012f at
				// indices 10 and 11 are MaterialCardView's two entries.
				MaterialButton = new int[] {
						0x010101b7,
						0x010101b8,
						0x010101b9,
						0x010101ba,
						0x7f01002c,
						0x7f0100e8,
						0x7f0100e9,
						0x7f01011c,
						0x7f01011d,
						0x7f01012b,
						0x7f01012e,
						0x7f01012f,
						0x7f010190,
						0x7f010191,
						0x7f010192,
						0x7f010193};
				
				MaterialCardView = new int[] {
						0x7f01012e,
						0x7f01012f};
				
				// 32 app ids and no framework id; 0x7f010120 and 0x7f010121 are DesignTheme's two
				// entries, and the last, 0x7f01019f, is also at index 1 in Snackbar.
				MaterialComponentsTheme = new int[] {
						0x7f0100ae,
						0x7f0100af,
						0x7f0100b0,
						0x7f0100b7,
						0x7f0100c5,
						0x7f010120,
						0x7f010121,
						0x7f010122,
						0x7f010123,
						0x7f010124,
						0x7f010125,
						0x7f010126,
						0x7f010128,
						0x7f010129,
						0x7f01012a,
						0x7f01012c,
						0x7f010130,
						0x7f010131,
						0x7f010132,
						0x7f010133,
						0x7f010134,
						0x7f010135,
						0x7f010136,
						0x7f010137,
						0x7f010138,
						0x7f010139,
						0x7f01013a,
						0x7f01013b,
						0x7f01013c,
						0x7f01013d,
						0x7f01013e,
						0x7f01019f};
				
				MediaRouteButton = new int[] {
						0x0101013f,
						0x01010140,
						0x7f010015,
						0x7f010016};
				
				MenuGroup = new int[] {
						0x0101000e,
						0x010100d0,
						0x01010194,
						0x010101de,
						0x010101df,
						0x010101e0};
				
				// 23 ids: thirteen framework ids, then ten consecutive app ids from 0x7f0100e0 to
				// 0x7f0100e9.
				MenuItem = new int[] {
						0x01010002,
						0x0101000e,
						0x010100d0,
						0x01010106,
						0x01010194,
						0x010101de,
						0x010101df,
						0x010101e1,
						0x010101e2,
						0x010101e3,
						0x010101e4,
						0x010101e5,
						0x0101026f,
						0x7f0100e0,
						0x7f0100e1,
						0x7f0100e2,
						0x7f0100e3,
						0x7f0100e4,
						0x7f0100e5,
						0x7f0100e6,
						0x7f0100e7,
						0x7f0100e8,
						0x7f0100e9};
				
				MenuView = new int[] {
						0x010100ae,
						0x0101012c,
						0x0101012d,
						0x0101012e,
						0x0101012f,
						0x01010130,
						0x01010131,
						0x7f0100ea,
						0x7f0100eb};
				
				// The five Mvx arrays hold only app ids and together cover 0x7f0101eb to
				// 0x7f0101f1, each id in exactly one array.
				MvxBinding = new int[] {
						0x7f0101eb,
						0x7f0101ec};
				
				MvxControl = new int[] {
						0x7f0101ed};
				
				MvxExpandableListView = new int[] {
						0x7f0101f0};
				
				MvxImageView = new int[] {
						0x7f0101f1};
				
				MvxListView = new int[] {
						0x7f0101ee,
						0x7f0101ef};
				
				NavigationView = new int[] {
						0x010100d4,
						0x010100dd,
						0x0101011f,
						0x7f01003f,
						0x7f010194,
						0x7f010195,
						0x7f010196,
						0x7f010197,
						0x7f010198,
						0x7f010199,
						0x7f01019a,
						0x7f01019b};
				
				PopupWindow = new int[] {
						0x01010176,
						0x010102c9,
						0x7f0100ec};
				
				PopupWindowBackgroundState = new int[] {
						0x7f0100ed};
				
				RecycleListView = new int[] {
						0x7f0100ee,
						0x7f0100ef};
				
				// Two framework ids, then nine consecutive app ids from 0x7f010000 to 0x7f010008.
				RecyclerView = new int[] {
						0x010100c4,
						0x010100f1,
						0x7f010000,
						0x7f010001,
						0x7f010002,
						0x7f010003,
						0x7f010004,
						0x7f010005,
						0x7f010006,
						0x7f010007,
						0x7f010008};
				
				ScrimInsetsFrameLayout = new int[] {
						0x7f01019c};
				
				ScrollingViewBehavior_Layout = new int[] {
						0x7f01019d};
				
				// 17 ids: four framework ids, then thirteen consecutive app ids from 0x7f0100f0 to
				// 0x7f0100fc.
				SearchView = new int[] {
						0x010100da,
						0x0101011f,
						0x01010220,
						0x01010264,
						0x7f0100f0,
						0x7f0100f1,
						0x7f0100f2,
						0x7f0100f3,
						0x7f0100f4,
						0x7f0100f5,
						0x7f0100f6,
						0x7f0100f7,
						0x7f0100f8,
						0x7f0100f9,
						0x7f0100fa,
						0x7f0100fb,
						0x7f0100fc};
				
				Snackbar = new int[] {
						0x7f01019e,
						0x7f01019f};
				
				SnackbarLayout = new int[] {
						0x0101011f,
						0x7f01003f,
						0x7f0101a0};
				
				Spinner = new int[] {
						0x010100b2,
						0x01010176,
						0x0101017b,
						0x01010262,
						0x7f010040};
				
				StateListDrawable = new int[] {
						0x0101011c,
						0x01010194,
						0x01010195,
						0x01010196,
						0x0101030c,
						0x0101030d};
				
				StateListDrawableItem = new int[] {
						0x01010199};
				
				SwitchCompat = new int[] {
						0x01010124,
						0x01010125,
						0x01010142,
						0x7f0100fd,
						0x7f0100fe,
						0x7f0100ff,
						0x7f010100,
						0x7f010101,
						0x7f010102,
						0x7f010103,
						0x7f010104,
						0x7f010105,
						0x7f010106,
						0x7f010107};
				
				TabItem = new int[] {
						0x01010002,
						0x010100f2,
						0x0101014f};
				
				// 25 consecutive app ids from 0x7f0101a1 to 0x7f0101b9 and no framework id.
				TabLayout = new int[] {
						0x7f0101a1,
						0x7f0101a2,
						0x7f0101a3,
						0x7f0101a4,
						0x7f0101a5,
						0x7f0101a6,
						0x7f0101a7,
						0x7f0101a8,
						0x7f0101a9,
						0x7f0101aa,
						0x7f0101ab,
						0x7f0101ac,
						0x7f0101ad,
						0x7f0101ae,
						0x7f0101af,
						0x7f0101b0,
						0x7f0101b1,
						0x7f0101b2,
						0x7f0101b3,
						0x7f0101b4,
						0x7f0101b5,
						0x7f0101b6,
						0x7f0101b7,
						0x7f0101b8,
						0x7f0101b9};
				
				// 13 ids: eleven framework ids, then two app ids at indices 11 and 12.
				TextAppearance = new int[] {
						0x01010095,
						0x01010096,
						0x01010097,
						0x01010098,
						0x0101009a,
						0x0101009b,
						0x01010161,
						0x01010162,
						0x01010163,
						0x01010164,
						0x010103ac,
						0x7f010051,
						0x7f010057};
				
				// 28 ids: two framework ids, then 26 consecutive app ids from 0x7f0101ba to
				// 0x7f0101d3.
				TextInputLayout = new int[] {
						0x0101009a,
						0x01010150,
						0x7f0101ba,
						0x7f0101bb,
						0x7f0101bc,
						0x7f0101bd,
						0x7f0101be,
						0x7f0101bf,
						0x7f0101c0,
						0x7f0101c1,
						0x7f0101c2,
						0x7f0101c3,
						0x7f0101c4,
						0x7f0101c5,
						0x7f0101c6,
						0x7f0101c7,
						0x7f0101c8,
						0x7f0101c9,
						0x7f0101ca,
						0x7f0101cb,
						0x7f0101cc,
						0x7f0101cd,
						0x7f0101ce,
						0x7f0101cf,
						0x7f0101d0,
						0x7f0101d1,
						0x7f0101d2,
						0x7f0101d3};
				
				ThemeEnforcement = new int[] {
						0x01010034,
						0x7f0101d4,
						0x7f0101d5};
				
				// 29 ids: two framework ids at indices 0 and 1, then 27 app ids.
				Toolbar = new int[] {
						0x010100af,
						0x01010140,
						0x7f010026,
						0x7f010029,
						0x7f01002d,
						0x7f010039,
						0x7f01003a,
						0x7f01003b,
						0x7f01003c,
						0x7f01003d,
						0x7f01003e,
						0x7f010040,
						0x7f010108,
						0x7f010109,
						0x7f01010a,
						0x7f01010b,
						0x7f01010c,
						0x7f01010d,
						0x7f01010e,
						0x7f01010f,
						0x7f010110,
						0x7f010111,
						0x7f010112,
						0x7f010113,
						0x7f010114,
						0x7f010115,
						0x7f010116,
						0x7f010117,
						0x7f010118};
				
				View = new int[] {
						0x01010000,
						0x010100da,
						0x7f010119,
						0x7f01011a,
						0x7f01011b};
				
				ViewBackgroundHelper = new int[] {
						0x010100d4,
						0x7f01011c,
						0x7f01011d};
				
				ViewStubCompat = new int[] {
						0x010100d0,
						0x010100f2,
						0x010100f3};
				
				// Called last, so every array is already assigned when Xamarin.Android refreshes
				// resource id values.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Being private, this constructor keeps code outside the class from creating a
			/// Styleable; it is used only through its static arrays.
			/// </summary>
			private Styleable ()
			{
			}
		}
		
	}
}
#pragma warning restore 1591
