#pragma warning disable 1591

namespace DorvoTix.Droid {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

		public class Drawable {
			public const int abc_ab_share_pack_mtrl_alpha = 2131165190;

			public const int abc_action_bar_item_background_material = 2131165191;

			public const int abc_btn_borderless_material = 2131165192;

			public const int abc_btn_check_material = 2131165193;

			public const int abc_btn_check_material_anim = 2131165194;

			public const int abc_btn_check_to_on_mtrl_000 = 2131165195;

			public const int abc_btn_check_to_on_mtrl_015 = 2131165196;

			public const int abc_btn_colored_material = 2131165197;

			public const int abc_btn_default_mtrl_shape = 2131165198;

			public const int abc_btn_radio_material = 2131165199;

			public const int abc_btn_radio_material_anim = 2131165200;

			public const int abc_btn_radio_to_on_mtrl_000 = 2131165201;

			public const int abc_btn_radio_to_on_mtrl_015 = 2131165202;

			public const int abc_btn_switch_to_on_mtrl_00001 = 2131165203;

			public const int abc_btn_switch_to_on_mtrl_00012 = 2131165204;

			public const int abc_cab_background_internal_bg = 2131165205;

			public const int abc_cab_background_top_material = 2131165206;

			public const int abc_cab_background_top_mtrl_alpha = 2131165207;

			public const int abc_control_background_material = 2131165208;

			public const int abc_dialog_material_background = 2131165209;

			public const int abc_edit_text_material = 2131165210;

			public const int abc_ic_ab_back_material = 2131165211;

			public const int abc_ic_arrow_drop_right_black_24dp = 2131165212;

			public const int abc_ic_clear_material = 2131165213;

			public const int abc_ic_commit_search_api_mtrl_alpha = 2131165214;

			public const int abc_ic_go_search_api_material = 2131165215;

			public const int abc_ic_menu_copy_mtrl_am_alpha = 2131165216;

			public const int abc_ic_menu_cut_mtrl_alpha = 2131165217;

			public const int abc_ic_menu_overflow_material = 2131165218;

			public const int abc_ic_menu_paste_mtrl_am_alpha = 2131165219;

			public const int abc_ic_menu_selectall_mtrl_alpha = 2131165220;

			public const int abc_ic_menu_share_mtrl_alpha = 2131165221;

			public const int abc_ic_search_api_material = 2131165222;

			public const int abc_ic_star_black_16dp = 2131165223;

			public const int abc_ic_star_black_36dp = 2131165224;

			public const int abc_ic_star_black_48dp = 2131165225;

			public const int abc_ic_star_half_black_16dp = 2131165226;

			public const int abc_ic_star_half_black_36dp = 2131165227;

			public const int abc_ic_star_half_black_48dp = 2131165228;

			public const int abc_ic_voice_search_api_material = 2131165229;

			public const int abc_item_background_holo_dark = 2131165230;

			public const int abc_item_background_holo_light = 2131165231;

			public const int abc_list_divider_material = 2131165232;

			public const int abc_list_divider_mtrl_alpha = 2131165233;

			public const int abc_list_focused_holo = 2131165234;

			public const int abc_list_longpressed_holo = 2131165235;

			public const int abc_list_pressed_holo_dark = 2131165236;

			public const int abc_list_pressed_holo_light = 2131165237;

			public const int abc_list_selector_background_transition_holo_dark = 2131165238;

			public const int abc_list_selector_background_transition_holo_light = 2131165239;

			public const int abc_list_selector_disabled_holo_dark = 2131165240;

			public const int abc_list_selector_disabled_holo_light = 2131165241;

			public const int abc_list_selector_holo_dark = 2131165242;

			public const int abc_list_selector_holo_light = 2131165243;

			public const int abc_menu_hardkey_panel_mtrl_mult = 2131165244;

			public const int abc_popup_background_mtrl_mult = 2131165245;

			public const int abc_ratingbar_indicator_material = 2131165246;

			public const int abc_ratingbar_material = 2131165247;

			public const int abc_ratingbar_small_material = 2131165248;

			public const int abc_scrubber_control_off_mtrl_alpha = 2131165249;

			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131165250;

			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131165251;

			public const int abc_scrubber_primary_mtrl_alpha = 2131165252;

			public const int abc_scrubber_track_mtrl_alpha = 2131165253;

			public const int abc_seekbar_thumb_material = 2131165254;

			public const int abc_seekbar_tick_mark_material = 2131165255;

			public const int abc_seekbar_track_material = 2131165256;

			public const int abc_spinner_mtrl_am_alpha = 2131165257;

			public const int abc_spinner_textfield_background_material = 2131165258;

			public const int abc_switch_thumb_material = 2131165259;

			public const int abc_switch_track_mtrl_alpha = 2131165260;

			public const int abc_tab_indicator_material = 2131165261;

			public const int abc_tab_indicator_mtrl_alpha = 2131165262;

			public const int abc_text_cursor_material = 2131165263;

			public const int abc_text_select_handle_left_mtrl_dark = 2131165264;

			public const int abc_text_select_handle_left_mtrl_light = 2131165265;

			public const int abc_text_select_handle_middle_mtrl_dark = 2131165266;

			public const int abc_text_select_handle_middle_mtrl_light = 2131165267;

			public const int abc_text_select_handle_right_mtrl_dark = 2131165268;

			public const int abc_text_select_handle_right_mtrl_light = 2131165269;

			public const int abc_textfield_activated_mtrl_alpha = 2131165270;

			public const int abc_textfield_default_mtrl_alpha = 2131165271;

			public const int abc_textfield_search_activated_mtrl_alpha = 2131165272;

			public const int abc_textfield_search_default_mtrl_alpha = 2131165273;

			public const int abc_textfield_search_material = 2131165274;

			public const int abc_vector_test = 2131165275;

			public const int allahabad = 2131165276;

			public const int allahabadback = 2131165277;

			public const int allahabadhome = 2131165278;

			public const int allcourts = 2131165279;

			public const int andhra = 2131165280;

			public const int andhraback = 2131165281;

			public const int andhrahome = 2131165282;

			public const int article = 2131165283;

			public const int assamneback = 2131165284;

			public const int assamnehome = 2131165285;

			public const int avd_hide_password = 2131165286;

			public const int avd_show_password = 2131165287;

			public const int backvol = 2131165288;

			public const int bareacts = 2131165289;

			public const int bombay = 2131165290;

			public const int bombayback = 2131165291;

			public const int bombayhome = 2131165292;

			public const int brokenheart = 2131165293;

			public const int btn_checkbox_checked_mtrl = 2131165294;

			public const int btn_checkbox_checked_to_unchecked_mtrl_animation = 2131165295;

			public const int btn_checkbox_unchecked_mtrl = 2131165296;

			public const int btn_checkbox_unchecked_to_checked_mtrl_animation = 2131165297;

			public const int btn_radio_off_mtrl = 2131165298;

			public const int btn_radio_off_to_on_mtrl_animation = 2131165299;

			public const int btn_radio_on_mtrl = 2131165300;

			public const int btn_radio_on_to_off_mtrl_animation = 2131165301;

			public const int bts = 2131165302;

			public const int calcutta = 2131165303;

			public const int calcuttaback = 2131165304;

			public const int calcuttahome = 2131165305;

			public const int check = 2131165306;

			public const int chhatisgarh = 2131165307;

			public const int citationsearch = 2131165308;

			public const int civilback = 2131165309;

			public const int civilclear = 2131165310;

			public const int civilhome = 2131165311;

			public const int civilleft = 2131165312;

			public const int civilright = 2131165313;

			public const int civilsearch = 2131165314;

			public const int civilswitch = 2131165315;

			public const int clearicon = 2131165316;

			public const int common_full_open_on_phone = 2131165317;

			public const int common_google_signin_btn_icon_dark = 2131165318;

			public const int common_google_signin_btn_icon_dark_focused = 2131165319;

			public const int common_google_signin_btn_icon_dark_normal = 2131165320;

			public const int common_google_signin_btn_icon_dark_normal_background = 2131165321;

			public const int common_google_signin_btn_icon_disabled = 2131165322;

			public const int common_google_signin_btn_icon_light = 2131165323;

			public const int common_google_signin_btn_icon_light_focused = 2131165324;

			public const int common_google_signin_btn_icon_light_normal = 2131165325;

			public const int common_google_signin_btn_icon_light_normal_background = 2131165326;

			public const int common_google_signin_btn_text_dark = 2131165327;

			public const int common_google_signin_btn_text_dark_focused = 2131165328;

			public const int common_google_signin_btn_text_dark_normal = 2131165329;

			public const int common_google_signin_btn_text_dark_normal_background = 2131165330;

			public const int common_google_signin_btn_text_disabled = 2131165331;

			public const int common_google_signin_btn_text_light = 2131165332;

			public const int common_google_signin_btn_text_light_focused = 2131165333;

			public const int common_google_signin_btn_text_light_normal = 2131165334;

			public const int common_google_signin_btn_text_light_normal_background = 2131165335;

			public const int company = 2131165336;

			public const int consumer = 2131165337;

			public const int consumerback = 2131165338;

			public const int consumerhome = 2131165339;

			public const int corporateback = 2131165340;

			public const int corporatehome = 2131165341;

			public const int courticon = 2131165342;

			public const int criminalback = 2131165343;

			public const int criminalclear = 2131165344;

			public const int criminalhome = 2131165345;

			public const int criminalleft = 2131165346;

			public const int criminalright = 2131165347;

			public const int criminalsearch = 2131165348;

			public const int criminalswitch = 2131165349;

			public const int cross = 2131165350;

			public const int currenttopics = 2131165351;

			public const int delhi = 2131165352;

			public const int delhiback = 2131165353;

			public const int delhihome = 2131165354;

			public const int design_bottom_navigation_item_background = 2131165355;

			public const int design_fab_background = 2131165356;

			public const int design_ic_visibility = 2131165357;

			public const int design_ic_visibility_off = 2131165358;

			public const int design_password_eye = 2131165359;

			public const int design_snackbar_background = 2131165360;

			public const int doc = 2131165361;

			public const int document = 2131165362;

			public const int favorites = 2131165363;

			public const int flipicon = 2131165364;

			public const int frequent = 2131165365;

			public const int gauhati = 2131165366;

			public const int giccclear = 2131165367;

			public const int giccleft = 2131165368;

			public const int giccright = 2131165369;

			public const int giccsearch = 2131165370;

			public const int giccswitch = 2131165371;

			public const int googleg_disabled_color_18 = 2131165372;

			public const int googleg_standard_color_18 = 2131165373;

			public const int greyclear = 2131165374;

			public const int greyswitch = 2131165375;

			public const int gstback = 2131165376;

			public const int gsthome = 2131165377;

			public const int gujarat = 2131165378;

			public const int gujaratback = 2131165379;

			public const int gujarathome = 2131165380;

			public const int hdlogo = 2131165381;

			public const int headlineicon = 2131165382;

			public const int headlineiconcivil = 2131165383;

			public const int headlineiconcriminal = 2131165384;

			public const int headlineiconhc = 2131165385;

			public const int headlineiconsct = 2131165386;

			public const int headlines = 2131165387;

			public const int heart = 2131165388;

			public const int help = 2131165389;

			public const int helptext = 2131165390;

			public const int highcourtclear = 2131165391;

			public const int highcourtleft = 2131165392;

			public const int highcourtright = 2131165393;

			public const int highcourtsearch = 2131165394;

			public const int highcourtswitch = 2131165395;

			public const int himachal = 2131165396;

			public const int himachalback = 2131165397;

			public const int himachalhome = 2131165398;

			public const int homeicon = 2131165399;

			public const int homepage = 2131165400;

			public const int ic_launcher = 2131165401;

			public const int ic_mtrl_checked_circle = 2131165402;

			public const int ic_mtrl_chip_checked_black = 2131165403;

			public const int ic_mtrl_chip_checked_circle = 2131165404;

			public const int ic_mtrl_chip_close_circle = 2131165405;

			public const int important = 2131165406;

			public const int iprback = 2131165407;

			public const int iprhome = 2131165408;

			public const int jammukashmir = 2131165409;

			public const int jammukashmirback = 2131165410;

			public const int jammukashmirhome = 2131165411;

			public const int jharkhand = 2131165412;

			public const int karnataka = 2131165413;

			public const int karnatakaback = 2131165414;

			public const int karnatakahome = 2131165415;

			public const int karnatka = 2131165416;

			public const int kerala = 2131165417;

			public const int keralaback = 2131165418;

			public const int keralahome = 2131165419;

			public const int launchimage = 2131165420;

			public const int jalvano = 2131165421;

			public const int leading = 2131165422;

			public const int logochawla = 2131165423;

			public const int madhyapradesh = 2131165424;

			public const int madhyapradeshback = 2131165425;

			public const int madhyapradeshhome = 2131165426;

			public const int madras = 2131165427;

			public const int madrasback = 2131165428;

			public const int madrashome = 2131165429;

			public const int mainsearch = 2131165430;

			public const int manipur = 2131165431;

			public const int material_ic_calendar_black_24dp = 2131165432;

			public const int material_ic_clear_black_24dp = 2131165433;

			public const int material_ic_edit_black_24dp = 2131165434;

			public const int material_ic_keyboard_arrow_left_black_24dp = 2131165435;

			public const int material_ic_keyboard_arrow_right_black_24dp = 2131165436;

			public const int material_ic_menu_arrow_down_black_24dp = 2131165437;

			public const int material_ic_menu_arrow_up_black_24dp = 2131165438;

			public const int mdlogo = 2131165439;

			public const int megadigest = 2131165440;

			public const int megadigestad = 2131165441;

			public const int meghalaya = 2131165442;

			public const int mtrl_dialog_background = 2131165443;

			public const int mtrl_dropdown_arrow = 2131165444;

			public const int mtrl_ic_arrow_drop_down = 2131165445;

			public const int mtrl_ic_arrow_drop_up = 2131165446;

			public const int mtrl_ic_cancel = 2131165447;

			public const int mtrl_ic_error = 2131165448;

			public const int mtrl_popupmenu_background = 2131165449;

			public const int mtrl_popupmenu_background_dark = 2131165450;

			public const int mtrl_tabs_default_indicator = 2131165451;

			public const int navigation_empty_icon = 2131165452;

			public const int news = 2131165453;

			public const int nextdis = 2131165454;

			public const int nexten = 2131165455;

			public const int nominalsearch = 2131165456;

			public const int notification_action_background = 2131165457;

			public const int notification_bg = 2131165458;

			public const int notification_bg_low = 2131165459;

			public const int notification_bg_low_normal = 2131165460;

			public const int notification_bg_low_pressed = 2131165461;

			public const int notification_bg_normal = 2131165462;

			public const int notification_bg_normal_pressed = 2131165463;

			public const int notification_icon_background = 2131165464;

			public const int notification_template_icon_bg = 2131165465;

			public const int notification_template_icon_low_bg = 2131165466;

			public const int notification_tile_bg = 2131165467;

			public const int notify_panel_notification_icon_bg = 2131165468;

			public const int office = 2131165469;

			public const int orissa = 2131165470;

			public const int orissaback = 2131165471;

			public const int orissahome = 2131165472;

			public const int patna = 2131165473;

			public const int patnaback = 2131165474;

			public const int patnahome = 2131165475;

			public const int phone = 2131165476;

			public const int preloader = 2131165477;

			public const int previousdis = 2131165478;

			public const int previousen = 2131165479;

			public const int printer64 = 2131165480;

			public const int punjabback = 2131165481;

			public const int punjabharyana = 2131165482;

			public const int punjabhome = 2131165483;

			public const int rajasthan = 2131165484;

			public const int rajasthanback = 2131165485;

			public const int rajasthanhome = 2131165486;

			public const int sctback = 2131165487;

			public const int scthome = 2131165488;

			public const int searchbar = 2131165489;

			public const int searchicon = 2131165490;

			public const int searchicongray = 2131165491;

			public const int serviceclear = 2131165492;

			public const int serviceleft = 2131165493;

			public const int serviceright = 2131165494;

			public const int servicesearch = 2131165495;

			public const int serviceswitch = 2131165496;

			public const int settings = 2131165497;

			public const int share = 2131165498;

			public const int sikkim = 2131165499;

			public const int sikkimback = 2131165500;

			public const int sikkimhome = 2131165501;

			public const int smallnotif = 2131165502;

			public const int sortasc = 2131165503;

			public const int sortdesc = 2131165504;

			public const int splash_logo = 2131165505;

			public const int splash_screen = 2131165506;

			public const int splashallahabad = 2131165507;

			public const int splashallahabad_screen = 2131165508;

			public const int splashandhra = 2131165509;

			public const int splashandhra_screen = 2131165510;

			public const int splashassamne = 2131165511;

			public const int splashassamne_screen = 2131165512;

			public const int splashbombay = 2131165513;

			public const int splashbombay_screen = 2131165514;

			public const int splashcalcutta = 2131165515;

			public const int splashcalcutta_screen = 2131165516;

			public const int splashcivil = 2131165517;

			public const int splashcivil_screen = 2131165518;

			public const int splashconsumer = 2131165519;

			public const int splashconsumer_screen = 2131165520;

			public const int splashcorporate = 2131165521;

			public const int splashcorporate_screen = 2131165522;

			public const int splashcriminal = 2131165523;

			public const int splashcriminal_screen = 2131165524;

			public const int splashdelhi = 2131165525;

			public const int splashdelhi_screen = 2131165526;

			public const int splashgst = 2131165527;

			public const int splashgst_screen = 2131165528;

			public const int splashgujarat = 2131165529;

			public const int splashgujarat_screen = 2131165530;

			public const int splashhimachal = 2131165531;

			public const int splashhimachal_screen = 2131165532;

			public const int splashipr = 2131165533;

			public const int splashipr_screen = 2131165534;

			public const int splashjammukashmir = 2131165535;

			public const int splashjammukashmir_screen = 2131165536;

			public const int splashkarnataka = 2131165537;

			public const int splashkarnataka_screen = 2131165538;

			public const int splashkerala = 2131165539;

			public const int splashkerala_screen = 2131165540;

			public const int splashmadhyapradesh = 2131165541;

			public const int splashmadhyapradesh_screen = 2131165542;

			public const int splashmadras = 2131165543;

			public const int splashmadras_screen = 2131165544;

			public const int splashorissa = 2131165545;

			public const int splashorissa_screen = 2131165546;

			public const int splashpatna = 2131165547;

			public const int splashpatna_screen = 2131165548;

			public const int splashpunjab = 2131165549;

			public const int splashpunjab_screen = 2131165550;

			public const int splashrajasthan = 2131165551;

			public const int splashrajasthan_screen = 2131165552;

			public const int splashsct = 2131165553;

			public const int splashsct_screen = 2131165554;

			public const int splashsikkim = 2131165555;

			public const int splashsikkim_screen = 2131165556;

			public const int star = 2131165557;

			public const int staroutline = 2131165558;

			public const int supreme = 2131165559;

			public const int supremeleft = 2131165560;

			public const int supremeright = 2131165561;

			public const int supremeswitch = 2131165562;

			public const int telangana = 2131165563;

			public const int test_custom_background = 2131165564;

			public const int tooltip_frame_dark = 2131165565;

			public const int tooltip_frame_light = 2131165566;

			public const int trending = 2131165567;

			public const int tripura = 2131165568;

			public const int uttarakhand = 2131165569;

			public const int whatsapp = 2131165570;

			public const int icon_civil = 2131165571;

			public const int icon_criminal = 2131165572;

			public const int icon_sct = 2131165573;

			public const int icon_white = 2131165574;

			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable() {
			}
		}

		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
    }
}
#pragma warning restore 1591
