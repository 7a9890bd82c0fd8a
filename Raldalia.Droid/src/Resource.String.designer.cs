#pragma warning disable 1591

namespace Raldalia.Droid
{
	public partial class Resource
	{
		
		public partial class String
		{
			// aapt resource value: 0x7f0c018d
			public const int NSPhotoLibraryUsageDescription = 2131493261;
			// aapt resource value: 0x7f0c0038
			public const int abc_action_bar_home_description = 2131492920;
			// aapt resource value: 0x7f0c0039
			public const int abc_action_bar_home_description_format = 2131492921;
			// aapt resource value: 0x7f0c003a
			public const int abc_action_bar_home_subtitle_description_format = 2131492922;
			// aapt resource value: 0x7f0c003b
			public const int abc_action_bar_up_description = 2131492923;
			// aapt resource value: 0x7f0c003c
			public const int abc_action_menu_overflow_description = 2131492924;
			// aapt resource value: 0x7f0c003d
			public const int abc_action_mode_done = 2131492925;
			// aapt resource value: 0x7f0c003e
			public const int abc_activity_chooser_view_see_all = 2131492926;
			// aapt resource value: 0x7f0c003f
			public const int abc_activitychooserview_choose_application = 2131492927;
			// aapt resource value: 0x7f0c0040
			public const int abc_capital_off = 2131492928;
			// aapt resource value: 0x7f0c0041
			public const int abc_capital_on = 2131492929;
			// aapt resource value: 0x7f0c004d
			public const int abc_font_family_body_1_material = 2131492941;
			// aapt resource value: 0x7f0c004e
			public const int abc_font_family_body_2_material = 2131492942;
			// aapt resource value: 0x7f0c004f
			public const int abc_font_family_button_material = 2131492943;
			// aapt resource value: 0x7f0c0050
			public const int abc_font_family_caption_material = 2131492944;
			// aapt resource value: 0x7f0c0051
			public const int abc_font_family_display_1_material = 2131492945;
			// aapt resource value: 0x7f0c0052
			public const int abc_font_family_display_2_material = 2131492946;
			// aapt resource value: 0x7f0c0053
			public const int abc_font_family_display_3_material = 2131492947;
			// aapt resource value: 0x7f0c0054
			public const int abc_font_family_display_4_material = 2131492948;
			// aapt resource value: 0x7f0c0055
			public const int abc_font_family_headline_material = 2131492949;
			// aapt resource value: 0x7f0c0056
			public const int abc_font_family_menu_material = 2131492950;
			// aapt resource value: 0x7f0c0057
			public const int abc_font_family_subhead_material = 2131492951;
			// aapt resource value: 0x7f0c0058
			public const int abc_font_family_title_material = 2131492952;
			// aapt resource value: 0x7f0c0042
			public const int abc_search_hint = 2131492930;
			// aapt resource value: 0x7f0c0043
			public const int abc_searchview_description_clear = 2131492931;
			// aapt resource value: 0x7f0c0044
			public const int abc_searchview_description_query = 2131492932;
			// aapt resource value: 0x7f0c0045
			public const int abc_searchview_description_search = 2131492933;
			// aapt resource value: 0x7f0c0046
			public const int abc_searchview_description_submit = 2131492934;
			// aapt resource value: 0x7f0c0047
			public const int abc_searchview_description_voice = 2131492935;
			// aapt resource value: 0x7f0c0048
			public const int abc_shareactionprovider_share_with = 2131492936;
			// aapt resource value: 0x7f0c0049
			public const int abc_shareactionprovider_share_with_application = 2131492937;
			// aapt resource value: 0x7f0c004a
			public const int abc_toolbar_collapse_description = 2131492938;
			// aapt resource value: 0x7f0c0066
			public const int about_app = 2131492966;
			// aapt resource value: 0x7f0c0067
			public const int about_app_privacy = 2131492967;
			// aapt resource value: 0x7f0c0068
			public const int about_app_termsandconditions = 2131492968;
			// aapt resource value: 0x7f0c0069
			public const int about_app_thirdparty = 2131492969;
			// aapt resource value: 0x7f0c006a
			public const int about_app_version = 2131492970;
			// aapt resource value: 0x7f0c006b
			public const int allalbums_header = 2131492971;
			// aapt resource value: 0x7f0c006c
			public const int allartists_header = 2131492972;
			// aapt resource value: 0x7f0c006d
			public const int allplaylists_header = 2131492973;
			// aapt resource value: 0x7f0c006e
			public const int alltracks_header = 2131492974;
			// aapt resource value: 0x7f0c006f
			public const int app_name = 2131492975;
			// aapt resource value: 0x7f0c0059
			public const int appbar_scrolling_view_behavior = 2131492953;
			// aapt resource value: 0x7f0c0070
			public const int artist_selection_backout_cancel = 2131492976;
			// aapt resource value: 0x7f0c0071
			public const int artist_selection_backout_msgbody = 2131492977;
			// aapt resource value: 0x7f0c0072
			public const int artist_selection_backout_msgtitle = 2131492978;
			// aapt resource value: 0x7f0c0073
			public const int artist_selection_backout_stay = 2131492979;
			// aapt resource value: 0x7f0c0074
			public const int artist_selection_find_minimum_artists = 2131492980;
			// aapt resource value: 0x7f0c0075
			public const int artist_selection_find_more_artists = 2131492981;
			// aapt resource value: 0x7f0c0076
			public const int artist_selection_finished_button = 2131492982;
			// aapt resource value: 0x7f0c0077
			public const int artist_selection_genre_suggestions_button = 2131492983;
			// aapt resource value: 0x7f0c0078
			public const int artist_selection_search_placeholder = 2131492984;
			// aapt resource value: 0x7f0c0079
			public const int audio_source_aux = 2131492985;
			// aapt resource value: 0x7f0c007a
			public const int audio_source_bluetooth = 2131492986;
			// aapt resource value: 0x7f0c007b
			public const int audio_source_connected = 2131492987;
			// aapt resource value: 0x7f0c007c
			public const int audio_source_hdmi = 2131492988;
			// aapt resource value: 0x7f0c007d
			public const int audio_source_in_use = 2131492989;
			// aapt resource value: 0x7f0c007e
			public const int audio_source_optical = 2131492990;
			// aapt resource value: 0x7f0c007f
			public const int audio_source_unconnected = 2131492991;
			// aapt resource value: 0x7f0c0080
			public const int audio_source_usb = 2131492992;
			// aapt resource value: 0x7f0c005a
			public const int bottom_sheet_behavior = 2131492954;
			// aapt resource value: 0x7f0c0081
			public const int browse_services_header = 2131492993;
			// aapt resource value: 0x7f0c0082
			public const int changeemail_closebutton = 2131492994;
			// aapt resource value: 0x7f0c0083
			public const int changeemail_emailalreadyused = 2131492995;
			// aapt resource value: 0x7f0c0084
			public const int changeemail_instructions = 2131492996;
			// aapt resource value: 0x7f0c0085
			public const int changeemail_submitbutton = 2131492997;
			// aapt resource value: 0x7f0c0086
			public const int changeemail_successmessage = 2131492998;
			// aapt resource value: 0x7f0c0087
			public const int changeemail_viewtitle = 2131492999;
			// aapt resource value: 0x7f0c0088
			public const int changemobile_numberalreadyused = 2131493000;
			// aapt resource value: 0x7f0c0089
			public const int changemobile_success_body = 2131493001;
			// aapt resource value: 0x7f0c008a
			public const int changemobile_success_title = 2131493002;
			// aapt resource value: 0x7f0c008b
			public const int changemobile_updatebutton = 2131493003;
			// aapt resource value: 0x7f0c008c
			public const int changemobile_viewtitle = 2131493004;
			// aapt resource value: 0x7f0c008d
			public const int changeservice_viewtitle = 2131493005;
			// aapt resource value: 0x7f0c005b
			public const int character_counter_pattern = 2131492955;
			// aapt resource value: 0x7f0c008e
			public const int chooseservice_title = 2131493006;
			// aapt resource value: 0x7f0c008f
			public const int choosespeaker_none_found = 2131493007;
			// aapt resource value: 0x7f0c0090
			public const int choosespeaker_not_found_body = 2131493008;
			// aapt resource value: 0x7f0c0091
			public const int choosespeaker_not_found_spotifyconnect_link = 2131493009;
			// aapt resource value: 0x7f0c0092
			public const int choosespeaker_not_found_spotifyconnect_point_1 = 2131493010;
			// aapt resource value: 0x7f0c0093
			public const int choosespeaker_not_found_spotifyconnect_point_1_number = 2131493011;
			// aapt resource value: 0x7f0c0094
			public const int choosespeaker_not_found_spotifyconnect_point_2 = 2131493012;
			// aapt resource value: 0x7f0c0095
			public const int choosespeaker_not_found_spotifyconnect_point_2_number = 2131493013;
			// aapt resource value: 0x7f0c0096
			public const int choosespeaker_not_found_spotifyconnect_point_3 = 2131493014;
			// aapt resource value: 0x7f0c0097
			public const int choosespeaker_not_found_spotifyconnect_point_3_number = 2131493015;
			// aapt resource value: 0x7f0c0098
			public const int choosespeaker_not_found_spotifyconnect_subtitle = 2131493016;
			// aapt resource value: 0x7f0c0099
			public const int choosespeaker_not_found_spotifyconnect_text = 2131493017;
			// aapt resource value: 0x7f0c009a
			public const int choosespeaker_not_found_spotifyconnect_title = 2131493018;
			// aapt resource value: 0x7f0c009b
			public const int choosespeaker_not_found_title = 2131493019;
			// aapt resource value: 0x7f0c009c
			public const int choosespeaker_open_spotify_button = 2131493020;
			// aapt resource value: 0x7f0c009d
			public const int choosespeaker_searching = 2131493021;
			// aapt resource value: 0x7f0c009e
			public const int choosespeaker_title = 2131493022;
			// aapt resource value: 0x7f0c0011
			public const int com_facebook_device_auth_instructions = 2131492881;
			// aapt resource value: 0x7f0c0012
			public const int com_facebook_image_download_unknown_error = 2131492882;
			// aapt resource value: 0x7f0c0013
			public const int com_facebook_internet_permission_error_message = 2131492883;
			// aapt resource value: 0x7f0c0014
			public const int com_facebook_internet_permission_error_title = 2131492884;
			// aapt resource value: 0x7f0c0015
			public const int com_facebook_like_button_liked = 2131492885;
			// aapt resource value: 0x7f0c0016
			public const int com_facebook_like_button_not_liked = 2131492886;
			// aapt resource value: 0x7f0c0017
			public const int com_facebook_loading = 2131492887;
			// aapt resource value: 0x7f0c0018
			public const int com_facebook_loginview_cancel_action = 2131492888;
			// aapt resource value: 0x7f0c0019
			public const int com_facebook_loginview_log_in_button = 2131492889;
			// aapt resource value: 0x7f0c001a
			public const int com_facebook_loginview_log_in_button_long = 2131492890;
			// aapt resource value: 0x7f0c001b
			public const int com_facebook_loginview_log_out_action = 2131492891;
			// aapt resource value: 0x7f0c001c
			public const int com_facebook_loginview_log_out_button = 2131492892;
			// aapt resource value: 0x7f0c001d
			public const int com_facebook_loginview_logged_in_as = 2131492893;
			// aapt resource value: 0x7f0c001e
			public const int com_facebook_loginview_logged_in_using_facebook = 2131492894;
			// aapt resource value: 0x7f0c001f
			public const int com_facebook_send_button_text = 2131492895;
			// aapt resource value: 0x7f0c0020
			public const int com_facebook_share_button_text = 2131492896;
			// aapt resource value: 0x7f0c0021
			public const int com_facebook_tooltip_default = 2131492897;
			// aapt resource value: 0x7f0c0001
			public const int common_google_play_services_enable_button = 2131492865;
			// aapt resource value: 0x7f0c0002
			public const int common_google_play_services_enable_text = 2131492866;
			// aapt resource value: 0x7f0c0003
			public const int common_google_play_services_enable_title = 2131492867;
			// aapt resource value: 0x7f0c0004
			public const int common_google_play_services_install_button = 2131492868;
			// aapt resource value: 0x7f0c0005
			public const int common_google_play_services_install_text = 2131492869;
			// aapt resource value: 0x7f0c0006
			public const int common_google_play_services_install_title = 2131492870;
			// aapt resource value: 0x7f0c0007
			public const int common_google_play_services_notification_ticker = 2131492871;
			// aapt resource value: 0x7f0c0000
			public const int common_google_play_services_unknown_issue = 2131492864;
			// aapt resource value: 0x7f0c0008
			public const int common_google_play_services_unsupported_text = 2131492872;
			// aapt resource value: 0x7f0c0009
			public const int common_google_play_services_update_button = 2131492873;
			// aapt resource value: 0x7f0c000a
			public const int common_google_play_services_update_text = 2131492874;
			// aapt resource value: 0x7f0c000b
			public const int common_google_play_services_update_title = 2131492875;
			// aapt resource value: 0x7f0c000c
			public const int common_google_play_services_updating_text = 2131492876;
			// aapt resource value: 0x7f0c000d
			public const int common_google_play_services_wear_update_text = 2131492877;
			// aapt resource value: 0x7f0c000e
			public const int common_open_on_phone = 2131492878;
			// aapt resource value: 0x7f0c000f
			public const int common_signin_button_text = 2131492879;
			// aapt resource value: 0x7f0c0010
			public const int common_signin_button_text_long = 2131492880;
			// aapt resource value: 0x7f0c009f
			public const int details_album_launchertext = 2131493023;
			// aapt resource value: 0x7f0c00a1
			public const int details_artist_album_trackcount = 2131493025;
			// aapt resource value: 0x7f0c00a2
			public const int details_artist_album_trackcount_nodate = 2131493026;
			// aapt resource value: 0x7f0c00a0
			public const int details_artist_albums = 2131493024;
			// aapt resource value: 0x7f0c00a3
			public const int details_artist_biography = 2131493027;
			// aapt resource value: 0x7f0c00a4
			public const int details_artist_biography_readless = 2131493028;
			// aapt resource value: 0x7f0c00a5
			public const int details_artist_biography_readmore = 2131493029;
			// aapt resource value: 0x7f0c00a6
			public const int details_artist_launchertext = 2131493030;
			// aapt resource value: 0x7f0c00a7
			public const int details_artist_playlists = 2131493031;
			// aapt resource value: 0x7f0c00a8
			public const int details_artist_relatedartists = 2131493032;
			// aapt resource value: 0x7f0c00a9
			public const int details_artist_songs = 2131493033;
			// aapt resource value: 0x7f0c00aa
			public const int details_artist_subtitle = 2131493034;
			// aapt resource value: 0x7f0c00ab
			public const int details_launcher_dialog_buttontext = 2131493035;
			// aapt resource value: 0x7f0c00ac
			public const int details_launcher_dialog_genericbody = 2131493036;
			// aapt resource value: 0x7f0c00ad
			public const int details_launcher_dialog_heading = 2131493037;
			// aapt resource value: 0x7f0c00ae
			public const int details_launcher_dialog_playmebody = 2131493038;
			// aapt resource value: 0x7f0c00af
			public const int details_playlist_launchertext = 2131493039;
			// aapt resource value: 0x7f0c00b0
			public const int details_playme_introduction = 2131493040;
			// aapt resource value: 0x7f0c00b1
			public const int details_playme_launchertext = 2131493041;
			// aapt resource value: 0x7f0c00b2
			public const int details_playme_subtitle = 2131493042;
			// aapt resource value: 0x7f0c00b3
			public const int details_radio_info = 2131493043;
			// aapt resource value: 0x7f0c00b4
			public const int details_radio_subtitle = 2131493044;
			// aapt resource value: 0x7f0c00b5
			public const int diagnostics_sendlogs = 2131493045;
			// aapt resource value: 0x7f0c00b6
			public const int diagnostics_sendlogs_dialogbody_failure = 2131493046;
			// aapt resource value: 0x7f0c00b7
			public const int diagnostics_sendlogs_dialogbody_success = 2131493047;
			// aapt resource value: 0x7f0c00b8
			public const int diagnostics_sendlogs_dialogtitle = 2131493048;
			// aapt resource value: 0x7f0c00b9
			public const int eqsetting_viewtitle = 2131493049;
			// aapt resource value: 0x7f0c00ba
			public const int error_noaccounts_body = 2131493050;
			// aapt resource value: 0x7f0c00bb
			public const int error_noaccounts_title = 2131493051;
			// aapt resource value: 0x7f0c00bc
			public const int favourites_empty_albums_subtitle = 2131493052;
			// aapt resource value: 0x7f0c00bd
			public const int favourites_empty_albums_title = 2131493053;
			// aapt resource value: 0x7f0c00be
			public const int favourites_empty_artists_subtitle = 2131493054;
			// aapt resource value: 0x7f0c00bf
			public const int favourites_empty_artists_title = 2131493055;
			// aapt resource value: 0x7f0c00c0
			public const int favourites_empty_genres_subtitle = 2131493056;
			// aapt resource value: 0x7f0c00c1
			public const int favourites_empty_genres_title = 2131493057;
			// aapt resource value: 0x7f0c00c2
			public const int favourites_empty_playlists_subtitle = 2131493058;
			// aapt resource value: 0x7f0c00c3
			public const int favourites_empty_playlists_title = 2131493059;
			// aapt resource value: 0x7f0c00c4
			public const int favourites_empty_radio_subtitle = 2131493060;
			// aapt resource value: 0x7f0c00c5
			public const int favourites_empty_radio_title = 2131493061;
			// aapt resource value: 0x7f0c00c6
			public const int favourites_empty_tracks_subtitle = 2131493062;
			// aapt resource value: 0x7f0c00c7
			public const int favourites_empty_tracks_title = 2131493063;
			// aapt resource value: 0x7f0c00c8
			public const int favourites_profile_title = 2131493064;
			// aapt resource value: 0x7f0c00c9
			public const int firmware_udpate_state_verifying = 2131493065;
			// aapt resource value: 0x7f0c00cb
			public const int firmware_update_complete_body = 2131493067;
			// aapt resource value: 0x7f0c00cc
			public const int firmware_update_complete_button = 2131493068;
			// aapt resource value: 0x7f0c00cd
			public const int firmware_update_complete_title = 2131493069;
			// aapt resource value: 0x7f0c00ce
			public const int firmware_update_error = 2131493070;
			// aapt resource value: 0x7f0c00d1
			public const int firmware_update_state_DownloadingUpdate = 2131493073;
			// aapt resource value: 0x7f0c00d6
			public const int firmware_update_state_Sucess = 2131493078;
			// aapt resource value: 0x7f0c00d7
			public const int firmware_update_state_Updating = 2131493079;
			// aapt resource value: 0x7f0c00cf
			public const int firmware_update_state_downloadfail = 2131493071;
			// aapt resource value: 0x7f0c00d0
			public const int firmware_update_state_downloadinglist = 2131493072;
			// aapt resource value: 0x7f0c00d2
			public const int firmware_update_state_downloadlistfail = 2131493074;
			// aapt resource value: 0x7f0c00d3
			public const int firmware_update_state_downloadlistsucess = 2131493075;
			// aapt resource value: 0x7f0c00d4
			public const int firmware_update_state_factoryreset = 2131493076;
			// aapt resource value: 0x7f0c00d5
			public const int firmware_update_state_packagebroken = 2131493077;
			// aapt resource value: 0x7f0c00d8
			public const int firmware_update_state_upgraderecovery = 2131493080;
			// aapt resource value: 0x7f0c00d9
			public const int firmware_update_state_uploadfail = 2131493081;
			// aapt resource value: 0x7f0c00da
			public const int firmware_update_state_versionlow = 2131493082;
			// aapt resource value: 0x7f0c00db
			public const int firmware_update_state_waitupgrade = 2131493083;
			// aapt resource value: 0x7f0c00dc
			public const int firmware_update_status_uploadingpackage = 2131493084;
			// aapt resource value: 0x7f0c00dd
			public const int firmware_update_status_waitcontrol = 2131493085;
			// aapt resource value: 0x7f0c00de
			public const int firmware_update_updatedialog_body = 2131493086;
			// aapt resource value: 0x7f0c00df
			public const int firmware_update_updatedialog_title = 2131493087;
			// aapt resource value: 0x7f0c00e0
			public const int firmware_update_updatesdialog_body = 2131493088;
			// aapt resource value: 0x7f0c00ca
			public const int firmware_updates_updating_title = 2131493066;
			// aapt resource value: 0x7f0c0065
			public const int font_bold = 2131492965;
			// aapt resource value: 0x7f0c0063
			public const int font_light = 2131492963;
			// aapt resource value: 0x7f0c0062
			public const int font_regular = 2131492962;
			// aapt resource value: 0x7f0c0064
			public const int font_thin = 2131492964;
			// aapt resource value: 0x7f0c00e1
			public const int forgotpassword_button_text = 2131493089;
			// aapt resource value: 0x7f0c00e2
			public const int forgotpassword_instructiontext = 2131493090;
			// aapt resource value: 0x7f0c00e3
			public const int forgotpassword_title = 2131493091;
			// aapt resource value: 0x7f0c00e4
			public const int forgottenpassword_successmessage_body = 2131493092;
			// aapt resource value: 0x7f0c00e5
			public const int ftu_finish_complete = 2131493093;
			// aapt resource value: 0x7f0c00e6
			public const int ftu_finish_musicnow = 2131493094;
			// aapt resource value: 0x7f0c00e7
			public const int ftu_general_later = 2131493095;
			// aapt resource value: 0x7f0c00e8
			public const int ftu_general_nothanks = 2131493096;
			// aapt resource value: 0x7f0c00e9
			public const int ftu_general_yes = 2131493097;
			// aapt resource value: 0x7f0c00ea
			public const int ftu_marketing_subscribe_offer = 2131493098;
			// aapt resource value: 0x7f0c00eb
			public const int ftu_presets_personalise = 2131493099;
			// aapt resource value: 0x7f0c00ec
			public const int ftu_presets_personalise_cta = 2131493100;
			// aapt resource value: 0x7f0c00ed
			public const int ftu_profile_intro = 2131493101;
			// aapt resource value: 0x7f0c00ee
			public const int ftu_profile_usermsg_complete = 2131493102;
			// aapt resource value: 0x7f0c00ef
			public const int ftu_register_accountexists = 2131493103;
			// aapt resource value: 0x7f0c00f0
			public const int ftu_register_age = 2131493104;
			// aapt resource value: 0x7f0c00f1
			public const int ftu_register_choice_existingaccountregister = 2131493105;
			// aapt resource value: 0x7f0c00f2
			public const int ftu_register_choice_existingaccountsignin = 2131493106;
			// aapt resource value: 0x7f0c00f3
			public const int ftu_register_choose = 2131493107;
			// aapt resource value: 0x7f0c00f4
			public const int ftu_register_emailaddress = 2131493108;
			// aapt resource value: 0x7f0c00f5
			public const int ftu_register_emailaddress_formaterror = 2131493109;
			// aapt resource value: 0x7f0c00f6
			public const int ftu_register_failed_messagetitle = 2131493110;
			// aapt resource value: 0x7f0c00f7
			public const int ftu_register_forgottenpassword = 2131493111;
			// aapt resource value: 0x7f0c00f8
			public const int ftu_register_marketing = 2131493112;
			// aapt resource value: 0x7f0c00f9
			public const int ftu_register_marketing_subscribe = 2131493113;
			// aapt resource value: 0x7f0c00fa
			public const int ftu_register_password = 2131493114;
			// aapt resource value: 0x7f0c00fb
			public const int ftu_register_passwordinvalid = 2131493115;
			// aapt resource value: 0x7f0c00fc
			public const int ftu_register_success = 2131493116;
			// aapt resource value: 0x7f0c00fd
			public const int ftu_register_unknownerror = 2131493117;
			// aapt resource value: 0x7f0c00fe
			public const int ftu_service_freetrial_intro = 2131493118;
			// aapt resource value: 0x7f0c00ff
			public const int ftu_service_intro_noserviceslinked = 2131493119;
			// aapt resource value: 0x7f0c0100
			public const int ftu_service_intro_serviceslinked = 2131493120;
			// aapt resource value: 0x7f0c0101
			public const int ftu_service_linkanother = 2131493121;
			// aapt resource value: 0x7f0c0102
			public const int ftu_service_success = 2131493122;
			// aapt resource value: 0x7f0c0103
			public const int ftu_service_success_allservices = 2131493123;
			// aapt resource value: 0x7f0c0104
			public const int ftu_service_unknownerror = 2131493124;
			// aapt resource value: 0x7f0c0105
			public const int ftu_service_usermsg_linkanother = 2131493125;
			// aapt resource value: 0x7f0c0106
			public const int ftu_service_usermsg_signin = 2131493126;
			// aapt resource value: 0x7f0c0107
			public const int ftu_signin_already_registered = 2131493127;
			// aapt resource value: 0x7f0c0108
			public const int ftu_signin_choice_email = 2131493128;
			// aapt resource value: 0x7f0c0109
			public const int ftu_signin_choice_register = 2131493129;
			// aapt resource value: 0x7f0c010a
			public const int ftu_signin_choice_signin = 2131493130;
			// aapt resource value: 0x7f0c010b
			public const int ftu_signin_choose = 2131493131;
			// aapt resource value: 0x7f0c010c
			public const int ftu_signin_emailaddress = 2131493132;
			// aapt resource value: 0x7f0c010d
			public const int ftu_signin_failed_messagetitle = 2131493133;
			// aapt resource value: 0x7f0c010e
			public const int ftu_signin_federation_cancelled = 2131493134;
			// aapt resource value: 0x7f0c010f
			public const int ftu_signin_intro = 2131493135;
			// aapt resource value: 0x7f0c0110
			public const int ftu_signin_password = 2131493136;
			// aapt resource value: 0x7f0c0111
			public const int ftu_signin_success = 2131493137;
			// aapt resource value: 0x7f0c0112
			public const int ftu_signin_unknownerror = 2131493138;
			// aapt resource value: 0x7f0c011a
			public const int ftu_speaker_airplanemode = 2131493146;
			// aapt resource value: 0x7f0c011b
			public const int ftu_speaker_airplaycomplete = 2131493147;
			// aapt resource value: 0x7f0c011c
			public const int ftu_speaker_airplayfound = 2131493148;
			// aapt resource value: 0x7f0c011d
			public const int ftu_speaker_cancelled = 2131493149;
			// aapt resource value: 0x7f0c011e
			public const int ftu_speaker_changewifinetwork = 2131493150;
			// aapt resource value: 0x7f0c011f
			public const int ftu_speaker_choice_continuewithoutfixing = 2131493151;
			// aapt resource value: 0x7f0c0120
			public const int ftu_speaker_choice_setupnew = 2131493152;
			// aapt resource value: 0x7f0c0121
			public const int ftu_speaker_devicelost = 2131493153;
			// aapt resource value: 0x7f0c0122
			public const int ftu_speaker_fixthis = 2131493154;
			// aapt resource value: 0x7f0c0123
			public const int ftu_speaker_intro = 2131493155;
			// aapt resource value: 0x7f0c0124
			public const int ftu_speaker_nolongerfound = 2131493156;
			// aapt resource value: 0x7f0c0125
			public const int ftu_speaker_searchdiscovered = 2131493157;
			// aapt resource value: 0x7f0c0126
			public const int ftu_speaker_searchfailed = 2131493158;
			// aapt resource value: 0x7f0c0127
			public const int ftu_speaker_searching = 2131493159;
			// aapt resource value: 0x7f0c0128
			public const int ftu_speaker_selectwifi = 2131493160;
			// aapt resource value: 0x7f0c0129
			public const int ftu_speaker_setupinstructions = 2131493161;
			// aapt resource value: 0x7f0c012a
			public const int ftu_speaker_setupnewfailed = 2131493162;
			// aapt resource value: 0x7f0c012b
			public const int ftu_speaker_smartwifiswitch = 2131493163;
			// aapt resource value: 0x7f0c012c
			public const int ftu_speaker_usermsg_setupspeaker = 2131493164;
			// aapt resource value: 0x7f0c012d
			public const int ftu_speaker_wififailed = 2131493165;
			// aapt resource value: 0x7f0c012e
			public const int ftu_speaker_wifipassword = 2131493166;
			// aapt resource value: 0x7f0c012f
			public const int ftu_speaker_wifisuccess = 2131493167;
			// aapt resource value: 0x7f0c0113
			public const int ftu_speakersetup_help = 2131493139;
			// aapt resource value: 0x7f0c0115
			public const int ftu_speakersetup_help_button1 = 2131493141;
			// aapt resource value: 0x7f0c0116
			public const int ftu_speakersetup_help_button2 = 2131493142;
			// aapt resource value: 0x7f0c0114
			public const int ftu_speakersetup_helptext = 2131493140;
			// aapt resource value: 0x7f0c0117
			public const int ftu_speakersetup_pairing = 2131493143;
			// aapt resource value: 0x7f0c0118
			public const int ftu_speakersetup_pairing_button1 = 2131493144;
			// aapt resource value: 0x7f0c0119
			public const int ftu_speakersetup_pairing_button2 = 2131493145;
			// aapt resource value: 0x7f0c0130
			public const int general_albums = 2131493168;
			// aapt resource value: 0x7f0c0131
			public const int general_artists = 2131493169;
			// aapt resource value: 0x7f0c0132
			public const int general_cancel = 2131493170;
			// aapt resource value: 0x7f0c0133
			public const int general_continue = 2131493171;
			// aapt resource value: 0x7f0c0134
			public const int general_errordialog_title = 2131493172;
			// aapt resource value: 0x7f0c0135
			public const int general_genres = 2131493173;
			// aapt resource value: 0x7f0c0136
			public const int general_list_finalitemseparator = 2131493174;
			// aapt resource value: 0x7f0c0137
			public const int general_list_finalitemseparator_optional = 2131493175;
			// aapt resource value: 0x7f0c0138
			public const int general_networkerror_datetime = 2131493176;
			// aapt resource value: 0x7f0c0139
			public const int general_networkerror_failure = 2131493177;
			// aapt resource value: 0x7f0c013a
			public const int general_networkerror_offline = 2131493178;
			// aapt resource value: 0x7f0c013b
			public const int general_networkerror_service = 2131493179;
			// aapt resource value: 0x7f0c013c
			public const int general_networkerror_timeout = 2131493180;
			// aapt resource value: 0x7f0c013d
			public const int general_networkerror_unathenticated = 2131493181;
			// aapt resource value: 0x7f0c013e
			public const int general_networkerror_unexpected = 2131493182;
			// aapt resource value: 0x7f0c013f
			public const int general_no = 2131493183;
			// aapt resource value: 0x7f0c0140
			public const int general_ok = 2131493184;
			// aapt resource value: 0x7f0c0141
			public const int general_playbackerror_accountproblem = 2131493185;
			// aapt resource value: 0x7f0c0142
			public const int general_playbackerror_accountproblem_signinbutton = 2131493186;
			// aapt resource value: 0x7f0c0143
			public const int general_playbackerror_accountproblem_title = 2131493187;
			// aapt resource value: 0x7f0c0144
			public const int general_playbackerror_appinstallrequired = 2131493188;
			// aapt resource value: 0x7f0c0145
			public const int general_playbackerror_dynamicnotsupported = 2131493189;
			// aapt resource value: 0x7f0c0146
			public const int general_playbackerror_gotoprofilebutton = 2131493190;
			// aapt resource value: 0x7f0c0147
			public const int general_playbackerror_insufficientaccount = 2131493191;
			// aapt resource value: 0x7f0c0148
			public const int general_playbackerror_requiressignin = 2131493192;
			// aapt resource value: 0x7f0c0149
			public const int general_playbackerror_serviceerror = 2131493193;
			// aapt resource value: 0x7f0c014a
			public const int general_playbackerror_tracksmissing = 2131493194;
			// aapt resource value: 0x7f0c014b
			public const int general_playlists = 2131493195;
			// aapt resource value: 0x7f0c014c
			public const int general_radiostations = 2131493196;
			// aapt resource value: 0x7f0c014d
			public const int general_seeall = 2131493197;
			// aapt resource value: 0x7f0c014e
			public const int general_seemore = 2131493198;
			// aapt resource value: 0x7f0c014f
			public const int general_servicefilter_all = 2131493199;
			// aapt resource value: 0x7f0c0150
			public const int general_trackcount_plural = 2131493200;
			// aapt resource value: 0x7f0c0151
			public const int general_trackcount_singular = 2131493201;
			// aapt resource value: 0x7f0c0152
			public const int general_tracks = 2131493202;
			// aapt resource value: 0x7f0c0153
			public const int general_yes = 2131493203;
			// aapt resource value: 0x7f0c0154
			public const int genre_selection_viewtitle = 2131493204;
			// aapt resource value: 0x7f0c0155
			public const int groupspeakers_choosename_body = 2131493205;
			// aapt resource value: 0x7f0c0156
			public const int groupspeakers_choosename_title = 2131493206;
			// aapt resource value: 0x7f0c0157
			public const int groupspeakers_createbutton = 2131493207;
			// aapt resource value: 0x7f0c0158
			public const int groupspeakers_defaultname = 2131493208;
			// aapt resource value: 0x7f0c0159
			public const int groupspeakers_empty = 2131493209;
			// aapt resource value: 0x7f0c015a
			public const int groupspeakers_empty_2 = 2131493210;
			// aapt resource value: 0x7f0c015b
			public const int groupspeakers_intro_subtitle = 2131493211;
			// aapt resource value: 0x7f0c015c
			public const int groupspeakers_intro_title = 2131493212;
			// aapt resource value: 0x7f0c015d
			public const int groupspeakers_speakerlost_body = 2131493213;
			// aapt resource value: 0x7f0c015e
			public const int groupspeakers_speakerlost_title = 2131493214;
			// aapt resource value: 0x7f0c015f
			public const int groupspeakers_title = 2131493215;
			// aapt resource value: 0x7f0c0160
			public const int grouptypeselection_creategroup = 2131493216;
			// aapt resource value: 0x7f0c0161
			public const int grouptypeselection_createstereopair = 2131493217;
			// aapt resource value: 0x7f0c0162
			public const int home_browse_radio = 2131493218;
			// aapt resource value: 0x7f0c0163
			public const int home_heading_artists = 2131493219;
			// aapt resource value: 0x7f0c0164
			public const int home_heading_artists_noprofile = 2131493220;
			// aapt resource value: 0x7f0c0165
			public const int home_heading_browse = 2131493221;
			// aapt resource value: 0x7f0c0166
			public const int home_heading_playlists = 2131493222;
			// aapt resource value: 0x7f0c0167
			public const int home_heading_playme = 2131493223;
			// aapt resource value: 0x7f0c0168
			public const int home_heading_radio_noprofile = 2131493224;
			// aapt resource value: 0x7f0c0169
			public const int home_heading_recommendedradio = 2131493225;
			// aapt resource value: 0x7f0c016a
			public const int home_heading_serviceplaylists = 2131493226;
			// aapt resource value: 0x7f0c016b
			public const int home_load_failed_reload = 2131493227;
			// aapt resource value: 0x7f0c016c
			public const int home_load_failed_title = 2131493228;
			// aapt resource value: 0x7f0c016d
			public const int home_open_spotify_button = 2131493229;
			// aapt resource value: 0x7f0c016e
			public const int home_playme_noprofile_addartists = 2131493230;
			// aapt resource value: 0x7f0c016f
			public const int home_playme_noprofile_title = 2131493231;
			// aapt resource value: 0x7f0c0061
			public const int library_name = 2131492961;
			// aapt resource value: 0x7f0c0170
			public const int login_email_field = 2131493232;
			// aapt resource value: 0x7f0c0171
			public const int login_email_title = 2131493233;
			// aapt resource value: 0x7f0c0172
			public const int login_error_alreadyregistered_body = 2131493234;
			// aapt resource value: 0x7f0c0173
			public const int login_federation_title = 2131493235;
			// aapt resource value: 0x7f0c0174
			public const int login_forgotpassword_link = 2131493236;
			// aapt resource value: 0x7f0c0175
			public const int login_name_field = 2131493237;
			// aapt resource value: 0x7f0c0176
			public const int login_password_field = 2131493238;
			// aapt resource value: 0x7f0c0177
			public const int login_statebutton_signin = 2131493239;
			// aapt resource value: 0x7f0c0178
			public const int login_statebutton_signup = 2131493240;
			// aapt resource value: 0x7f0c0179
			public const int login_submit_button = 2131493241;
			// aapt resource value: 0x7f0c017a
			public const int menu_raldalia_link = 2131493242;
			// aapt resource value: 0x7f0c017b
			public const int menu_help = 2131493243;
			// aapt resource value: 0x7f0c017c
			public const int menu_music = 2131493244;
			// aapt resource value: 0x7f0c017d
			public const int menu_music_description = 2131493245;
			// aapt resource value: 0x7f0c017e
			public const int menu_profiles = 2131493246;
			// aapt resource value: 0x7f0c017f
			public const int menu_profiles_description = 2131493247;
			// aapt resource value: 0x7f0c0180
			public const int menu_radio = 2131493248;
			// aapt resource value: 0x7f0c0181
			public const int menu_radio_description = 2131493249;
			// aapt resource value: 0x7f0c0182
			public const int menu_speakers = 2131493250;
			// aapt resource value: 0x7f0c0183
			public const int menu_speakers_description = 2131493251;
			// aapt resource value: 0x7f0c0022
			public const int messenger_send_button_text = 2131492898;
			// aapt resource value: 0x7f0c0023
			public const int mr_button_content_description = 2131492899;
			// aapt resource value: 0x7f0c0024
			public const int mr_cast_button_connected = 2131492900;
			// aapt resource value: 0x7f0c0025
			public const int mr_cast_button_connecting = 2131492901;
			// aapt resource value: 0x7f0c0026
			public const int mr_cast_button_disconnected = 2131492902;
			// aapt resource value: 0x7f0c0027
			public const int mr_chooser_searching = 2131492903;
			// aapt resource value: 0x7f0c0028
			public const int mr_chooser_title = 2131492904;
			// aapt resource value: 0x7f0c0029
			public const int mr_controller_album_art = 2131492905;
			// aapt resource value: 0x7f0c002a
			public const int mr_controller_casting_screen = 2131492906;
			// aapt resource value: 0x7f0c002b
			public const int mr_controller_close_description = 2131492907;
			// aapt resource value: 0x7f0c002c
			public const int mr_controller_collapse_group = 2131492908;
			// aapt resource value: 0x7f0c002d
			public const int mr_controller_disconnect = 2131492909;
			// aapt resource value: 0x7f0c002e
			public const int mr_controller_expand_group = 2131492910;
			// aapt resource value: 0x7f0c002f
			public const int mr_controller_no_info_available = 2131492911;
			// aapt resource value: 0x7f0c0030
			public const int mr_controller_no_media_selected = 2131492912;
			// aapt resource value: 0x7f0c0031
			public const int mr_controller_pause = 2131492913;
			// aapt resource value: 0x7f0c0032
			public const int mr_controller_play = 2131492914;
			// aapt resource value: 0x7f0c0037
			public const int mr_controller_stop = 2131492919;
			// aapt resource value: 0x7f0c0033
			public const int mr_controller_stop_casting = 2131492915;
			// aapt resource value: 0x7f0c0034
			public const int mr_controller_volume_slider = 2131492916;
			// aapt resource value: 0x7f0c0035
			public const int mr_system_route_name = 2131492917;
			// aapt resource value: 0x7f0c0036
			public const int mr_user_route_category_name = 2131492918;
			// aapt resource value: 0x7f0c0184
			public const int music_now_default_description = 2131493252;
			// aapt resource value: 0x7f0c0185
			public const int music_now_discovery = 2131493253;
			// aapt resource value: 0x7f0c0186
			public const int music_now_discovery_description = 2131493254;
			// aapt resource value: 0x7f0c0187
			public const int music_now_favourites = 2131493255;
			// aapt resource value: 0x7f0c0188
			public const int music_now_favourites_description = 2131493256;
			// aapt resource value: 0x7f0c0189
			public const int music_now_genre_default_description = 2131493257;
			// aapt resource value: 0x7f0c018a
			public const int music_now_genre_favourites_description = 2131493258;
			// aapt resource value: 0x7f0c018b
			public const int music_searchplaceholder = 2131493259;
			// aapt resource value: 0x7f0c018c
			public const int music_viewtitle = 2131493260;
			// aapt resource value: 0x7f0c005c
			public const int password_toggle_content_description = 2131492956;
			// aapt resource value: 0x7f0c005d
			public const int path_password_eye = 2131492957;
			// aapt resource value: 0x7f0c005e
			public const int path_password_eye_mask_strike_through = 2131492958;
			// aapt resource value: 0x7f0c005f
			public const int path_password_eye_mask_visible = 2131492959;
			// aapt resource value: 0x7f0c0060
			public const int path_password_strike_through = 2131492960;
			// aapt resource value: 0x7f0c018e
			public const int persona_add_to_preset_title = 2131493262;
			// aapt resource value: 0x7f0c018f
			public const int persona_button_no = 2131493263;
			// aapt resource value: 0x7f0c0190
			public const int persona_button_ok = 2131493264;
			// aapt resource value: 0x7f0c0191
			public const int persona_button_update = 2131493265;
			// aapt resource value: 0x7f0c0192
			public const int persona_create_error_body = 2131493266;
			// aapt resource value: 0x7f0c0193
			public const int persona_create_error_title = 2131493267;
			// aapt resource value: 0x7f0c0194
			public const int persona_create_new_button = 2131493268;
			// aapt resource value: 0x7f0c0195
			public const int persona_create_new_subtitle = 2131493269;
			// aapt resource value: 0x7f0c0196
			public const int persona_create_new_title = 2131493270;
			// aapt resource value: 0x7f0c0197
			public const int persona_default_name = 2131493271;
			// aapt resource value: 0x7f0c0198
			public const int persona_delete_button = 2131493272;
			// aapt resource value: 0x7f0c0199
			public const int persona_delete_confirm_body = 2131493273;
			// aapt resource value: 0x7f0c019a
			public const int persona_delete_confirm_title = 2131493274;
			// aapt resource value: 0x7f0c019b
			public const int persona_delete_error_body = 2131493275;
			// aapt resource value: 0x7f0c019c
			public const int persona_delete_error_title = 2131493276;
			// aapt resource value: 0x7f0c019d
			public const int persona_name_dialog_body = 2131493277;
			// aapt resource value: 0x7f0c019e
			public const int persona_name_dialog_title = 2131493278;
			// aapt resource value: 0x7f0c019f
			public const int persona_name_title = 2131493279;
			// aapt resource value: 0x7f0c01a0
			public const int persona_update_button = 2131493280;
			// aapt resource value: 0x7f0c01a1
			public const int persona_update_error_body = 2131493281;
			// aapt resource value: 0x7f0c01a2
			public const int persona_update_error_title = 2131493282;
			// aapt resource value: 0x7f0c01a3
			public const int player_favourite_artist = 2131493283;
			// aapt resource value: 0x7f0c01a4
			public const int player_highquality_indicator = 2131493284;
			// aapt resource value: 0x7f0c01a5
			public const int player_via_spotify = 2131493285;
			// aapt resource value: 0x7f0c01a6
			public const int player_volume = 2131493286;
			// aapt resource value: 0x7f0c01a7
			public const int playlistdetails_header_subtitle = 2131493287;
			// aapt resource value: 0x7f0c01a8
			public const int playlistdetails_header_subtitlewithcreator = 2131493288;
			// aapt resource value: 0x7f0c01a9
			public const int playlistdetails_trackcount = 2131493289;
			// aapt resource value: 0x7f0c01aa
			public const int presets_album_description = 2131493290;
			// aapt resource value: 0x7f0c01ab
			public const int presets_album_description_noservice = 2131493291;
			// aapt resource value: 0x7f0c01ac
			public const int presets_artist_description = 2131493292;
			// aapt resource value: 0x7f0c01ad
			public const int presets_header = 2131493293;
			// aapt resource value: 0x7f0c01ae
			public const int presets_header_replace = 2131493294;
			// aapt resource value: 0x7f0c01af
			public const int presets_playlist_description = 2131493295;
			// aapt resource value: 0x7f0c01b0
			public const int presets_playlist_description_noservice = 2131493296;
			// aapt resource value: 0x7f0c01b1
			public const int presets_radio_description = 2131493297;
			// aapt resource value: 0x7f0c01b2
			public const int radio_explore = 2131493298;
			// aapt resource value: 0x7f0c01b3
			public const int radio_recommended = 2131493299;
			// aapt resource value: 0x7f0c01b4
			public const int radio_search_hint = 2131493300;
			// aapt resource value: 0x7f0c024e
			public const int radio_view_back_home = 2131493454;
			// aapt resource value: 0x7f0c01b5
			public const int radio_viewtitle = 2131493301;
			// aapt resource value: 0x7f0c01b6
			public const int register_federation_title = 2131493302;
			// aapt resource value: 0x7f0c01b7
			public const int register_marketing_consent = 2131493303;
			// aapt resource value: 0x7f0c01b8
			public const int register_password_field = 2131493304;
			// aapt resource value: 0x7f0c01b9
			public const int register_submit_button = 2131493305;
			// aapt resource value: 0x7f0c01bc
			public const int register_terms_message_title = 2131493308;
			// aapt resource value: 0x7f0c01ba
			public const int register_termsandconditions = 2131493306;
			// aapt resource value: 0x7f0c01bb
			public const int register_termsandconditions_agree = 2131493307;
			// aapt resource value: 0x7f0c01bd
			public const int roomsetting_viewtitle = 2131493309;
			// aapt resource value: 0x7f0c01c0
			public const int search_category_albums = 2131493312;
			// aapt resource value: 0x7f0c01c1
			public const int search_category_all = 2131493313;
			// aapt resource value: 0x7f0c01c2
			public const int search_category_artists = 2131493314;
			// aapt resource value: 0x7f0c01c3
			public const int search_category_playlists = 2131493315;
			// aapt resource value: 0x7f0c01c4
			public const int search_category_radio = 2131493316;
			// aapt resource value: 0x7f0c01c5
			public const int search_category_songs = 2131493317;
			// aapt resource value: 0x7f0c01c6
			public const int search_filterresults = 2131493318;
			// aapt resource value: 0x7f0c01c7
			public const int search_group_albums = 2131493319;
			// aapt resource value: 0x7f0c01c8
			public const int search_group_artists = 2131493320;
			// aapt resource value: 0x7f0c01c9
			public const int search_group_playlists = 2131493321;
			// aapt resource value: 0x7f0c01ca
			public const int search_group_songs = 2131493322;
			// aapt resource value: 0x7f0c004b
			public const int search_menu_title = 2131492939;
			// aapt resource value: 0x7f0c01cb
			public const int search_placeholder = 2131493323;
			// aapt resource value: 0x7f0c01cc
			public const int search_recent_searches = 2131493324;
			// aapt resource value: 0x7f0c01be
			public const int searchresults_noaccountdialog_body = 2131493310;
			// aapt resource value: 0x7f0c01bf
			public const int searchresults_noaccountdialog_header = 2131493311;
			// aapt resource value: 0x7f0c01cd
			public const int signin_phone_verification = 2131493325;
			// aapt resource value: 0x7f0c01ce
			public const int signup_phone_country_code_format = 2131493326;
			// aapt resource value: 0x7f0c01cf
			public const int signup_phone_country_code_title = 2131493327;
			// aapt resource value: 0x7f0c01d0
			public const int signup_phone_phonenumber = 2131493328;
			// aapt resource value: 0x7f0c01d1
			public const int signup_phone_title = 2131493329;
			// aapt resource value: 0x7f0c01d2
			public const int signup_phone_verification_cancel_button = 2131493330;
			// aapt resource value: 0x7f0c01d3
			public const int signup_phone_verification_checknumber = 2131493331;
			// aapt resource value: 0x7f0c01d4
			public const int signup_phone_verification_continue_button = 2131493332;
			// aapt resource value: 0x7f0c01d5
			public const int signup_phone_verification_entercode = 2131493333;
			// aapt resource value: 0x7f0c01d6
			public const int signup_phone_verification_popup = 2131493334;
			// aapt resource value: 0x7f0c01d7
			public const int signup_phone_verification_resendcode = 2131493335;
			// aapt resource value: 0x7f0c01d8
			public const int sources_header = 2131493336;
			// aapt resource value: 0x7f0c01f2
			public const int speaker_settings_about_item = 2131493362;
			// aapt resource value: 0x7f0c01f3
			public const int speaker_settings_about_section = 2131493363;
			// aapt resource value: 0x7f0c01f4
			public const int speaker_settings_adaptive_loudness = 2131493364;
			// aapt resource value: 0x7f0c01f5
			public const int speaker_settings_adaptive_position = 2131493365;
			// aapt resource value: 0x7f0c01f6
			public const int speaker_settings_auto_power_off = 2131493366;
			// aapt resource value: 0x7f0c01f7
			public const int speaker_settings_auto_power_off_time = 2131493367;
			// aapt resource value: 0x7f0c01f8
			public const int speaker_settings_bass = 2131493368;
			// aapt resource value: 0x7f0c01f9
			public const int speaker_settings_basstreble = 2131493369;
			// aapt resource value: 0x7f0c01fa
			public const int speaker_settings_brightness_high = 2131493370;
			// aapt resource value: 0x7f0c01fb
			public const int speaker_settings_brightness_highest = 2131493371;
			// aapt resource value: 0x7f0c01fc
			public const int speaker_settings_brightness_low = 2131493372;
			// aapt resource value: 0x7f0c01fd
			public const int speaker_settings_brightness_medium = 2131493373;
			// aapt resource value: 0x7f0c01fe
			public const int speaker_settings_brightness_off = 2131493374;
			// aapt resource value: 0x7f0c01ff
			public const int speaker_settings_changewifi_chatfinished = 2131493375;
			// aapt resource value: 0x7f0c0200
			public const int speaker_settings_changewifi_chatintro = 2131493376;
			// aapt resource value: 0x7f0c0201
			public const int speaker_settings_changewifi_intro = 2131493377;
			// aapt resource value: 0x7f0c0202
			public const int speaker_settings_changewifi_rescan = 2131493378;
			// aapt resource value: 0x7f0c0203
			public const int speaker_settings_devicelostdialog_body = 2131493379;
			// aapt resource value: 0x7f0c0204
			public const int speaker_settings_devicelostdialog_title = 2131493380;
			// aapt resource value: 0x7f0c0205
			public const int speaker_settings_eq = 2131493381;
			// aapt resource value: 0x7f0c0206
			public const int speaker_settings_eq_movie = 2131493382;
			// aapt resource value: 0x7f0c0207
			public const int speaker_settings_eq_movie_description = 2131493383;
			// aapt resource value: 0x7f0c0208
			public const int speaker_settings_eq_music = 2131493384;
			// aapt resource value: 0x7f0c0209
			public const int speaker_settings_eq_music_description = 2131493385;
			// aapt resource value: 0x7f0c020a
			public const int speaker_settings_eq_settings = 2131493386;
			// aapt resource value: 0x7f0c020b
			public const int speaker_settings_eq_speech = 2131493387;
			// aapt resource value: 0x7f0c020c
			public const int speaker_settings_eq_speech_description = 2131493388;
			// aapt resource value: 0x7f0c020d
			public const int speaker_settings_firmware_autoupdate = 2131493389;
			// aapt resource value: 0x7f0c020e
			public const int speaker_settings_firmware_section = 2131493390;
			// aapt resource value: 0x7f0c020f
			public const int speaker_settings_firmware_version = 2131493391;
			// aapt resource value: 0x7f0c0210
			public const int speaker_settings_general_section = 2131493392;
			// aapt resource value: 0x7f0c0211
			public const int speaker_settings_ip_address = 2131493393;
			// aapt resource value: 0x7f0c0212
			public const int speaker_settings_led_brightness = 2131493394;
			// aapt resource value: 0x7f0c0213
			public const int speaker_settings_loudness_intelligent = 2131493395;
			// aapt resource value: 0x7f0c0214
			public const int speaker_settings_loudness_intelligent_description = 2131493396;
			// aapt resource value: 0x7f0c0215
			public const int speaker_settings_loudness_off = 2131493397;
			// aapt resource value: 0x7f0c0216
			public const int speaker_settings_loudness_off_description = 2131493398;
			// aapt resource value: 0x7f0c0217
			public const int speaker_settings_model = 2131493399;
			// aapt resource value: 0x7f0c0218
			public const int speaker_settings_name = 2131493400;
			// aapt resource value: 0x7f0c0219
			public const int speaker_settings_network_section = 2131493401;
			// aapt resource value: 0x7f0c021a
			public const int speaker_settings_package_number = 2131493402;
			// aapt resource value: 0x7f0c021b
			public const int speaker_settings_position_adaptive = 2131493403;
			// aapt resource value: 0x7f0c021c
			public const int speaker_settings_position_adaptive_description = 2131493404;
			// aapt resource value: 0x7f0c021d
			public const int speaker_settings_position_neutral = 2131493405;
			// aapt resource value: 0x7f0c021e
			public const int speaker_settings_position_neutral_description = 2131493406;
			// aapt resource value: 0x7f0c021f
			public const int speaker_settings_preferences_section = 2131493407;
			// aapt resource value: 0x7f0c0220
			public const int speaker_settings_renamedialog_body = 2131493408;
			// aapt resource value: 0x7f0c0221
			public const int speaker_settings_renamedialog_title = 2131493409;
			// aapt resource value: 0x7f0c0222
			public const int speaker_settings_room_settings = 2131493410;
			// aapt resource value: 0x7f0c0223
			public const int speaker_settings_serial_number = 2131493411;
			// aapt resource value: 0x7f0c0224
			public const int speaker_settings_sound_settings_section = 2131493412;
			// aapt resource value: 0x7f0c0225
			public const int speaker_settings_treble = 2131493413;
			// aapt resource value: 0x7f0c0226
			public const int speaker_settings_updatefirmware_button = 2131493414;
			// aapt resource value: 0x7f0c0227
			public const int speaker_settings_viewtitle = 2131493415;
			// aapt resource value: 0x7f0c0228
			public const int speaker_settings_wifi = 2131493416;
			// aapt resource value: 0x7f0c01d9
			public const int speakergroup_deleting = 2131493337;
			// aapt resource value: 0x7f0c01da
			public const int speakergroup_settings_balance = 2131493338;
			// aapt resource value: 0x7f0c01db
			public const int speakergroup_settings_balance_left = 2131493339;
			// aapt resource value: 0x7f0c01dc
			public const int speakergroup_settings_balance_right = 2131493340;
			// aapt resource value: 0x7f0c01dd
			public const int speakergroup_settings_deleteconfirm_body = 2131493341;
			// aapt resource value: 0x7f0c01de
			public const int speakergroup_settings_deleteconfirm_title = 2131493342;
			// aapt resource value: 0x7f0c01df
			public const int speakergroup_settings_deletegroup = 2131493343;
			// aapt resource value: 0x7f0c01e0
			public const int speakergroup_settings_editgroup = 2131493344;
			// aapt resource value: 0x7f0c01e1
			public const int speakergroup_settings_groupsettingsheader = 2131493345;
			// aapt resource value: 0x7f0c01e2
			public const int speakergroup_settings_speakersheading = 2131493346;
			// aapt resource value: 0x7f0c01e3
			public const int speakergroup_settings_viewtitle = 2131493347;
			// aapt resource value: 0x7f0c01e4
			public const int speakerregistration_alreadyowned_body = 2131493348;
			// aapt resource value: 0x7f0c01e5
			public const int speakerregistration_empty_subtitle = 2131493349;
			// aapt resource value: 0x7f0c01e6
			public const int speakerregistration_empty_title = 2131493350;
			// aapt resource value: 0x7f0c01e7
			public const int speakerregistration_link1 = 2131493351;
			// aapt resource value: 0x7f0c01e8
			public const int speakerregistration_link2 = 2131493352;
			// aapt resource value: 0x7f0c01e9
			public const int speakerregistration_registered_CTA = 2131493353;
			// aapt resource value: 0x7f0c01ea
			public const int speakerregistration_registered_title = 2131493354;
			// aapt resource value: 0x7f0c01eb
			public const int speakerregistration_unregistered_CTA = 2131493355;
			// aapt resource value: 0x7f0c01ec
			public const int speakerregistration_unregistered_title = 2131493356;
			// aapt resource value: 0x7f0c01ee
			public const int speakers_add_group = 2131493358;
			// aapt resource value: 0x7f0c01ef
			public const int speakers_add_speaker = 2131493359;
			// aapt resource value: 0x7f0c01f0
			public const int speakers_empty_subtitle = 2131493360;
			// aapt resource value: 0x7f0c01f1
			public const int speakers_empty_title = 2131493361;
			// aapt resource value: 0x7f0c01ed
			public const int speakerselect_viewtitle = 2131493357;
			// aapt resource value: 0x7f0c0229
			public const int spotify_preset_popup_content1 = 2131493417;
			// aapt resource value: 0x7f0c022a
			public const int spotify_preset_popup_content2 = 2131493418;
			// aapt resource value: 0x7f0c022b
			public const int spotify_preset_popup_content_n = 2131493419;
			// aapt resource value: 0x7f0c022c
			public const int spotify_preset_popup_title = 2131493420;
			// aapt resource value: 0x7f0c004c
			public const int status_bar_notification_info_overflow = 2131492940;
			// aapt resource value: 0x7f0c022d
			public const int stereopair_channelheader_left = 2131493421;
			// aapt resource value: 0x7f0c022e
			public const int stereopair_channelheader_right = 2131493422;
			// aapt resource value: 0x7f0c022f
			public const int stereopair_createbutton = 2131493423;
			// aapt resource value: 0x7f0c0230
			public const int stereopair_defaultspeakername_left = 2131493424;
			// aapt resource value: 0x7f0c0231
			public const int stereopair_defaultspeakername_right = 2131493425;
			// aapt resource value: 0x7f0c0232
			public const int support_footer_text = 2131493426;
			// aapt resource value: 0x7f0c0233
			public const int tidal_freetrial_FTU = 2131493427;
			// aapt resource value: 0x7f0c0234
			public const int tidal_freetrial_search = 2131493428;
			// aapt resource value: 0x7f0c0235
			public const int tidal_freetrial_signup_cta = 2131493429;
			// aapt resource value: 0x7f0c0236
			public const int tracklauncher_prompt_body = 2131493430;
			// aapt resource value: 0x7f0c0237
			public const int tracklauncher_prompt_header = 2131493431;
			// aapt resource value: 0x7f0c0238
			public const int userprofile_account_header = 2131493432;
			// aapt resource value: 0x7f0c0239
			public const int userprofile_account_signout = 2131493433;
			// aapt resource value: 0x7f0c023a
			public const int userprofile_info_header = 2131493434;
			// aapt resource value: 0x7f0c023b
			public const int userprofile_info_mail = 2131493435;
			// aapt resource value: 0x7f0c023c
			public const int userprofile_info_name = 2131493436;
			// aapt resource value: 0x7f0c023d
			public const int userprofile_musicprofile_header = 2131493437;
			// aapt resource value: 0x7f0c023f
			public const int userprofile_service_disconnect = 2131493439;
			// aapt resource value: 0x7f0c0240
			public const int userprofile_service_disconnectfailedprompt_body = 2131493440;
			// aapt resource value: 0x7f0c0241
			public const int userprofile_service_disconnectprompt_body = 2131493441;
			// aapt resource value: 0x7f0c0242
			public const int userprofile_service_disconnectprompt_cancelbtn = 2131493442;
			// aapt resource value: 0x7f0c0243
			public const int userprofile_service_disconnectprompt_okbtn = 2131493443;
			// aapt resource value: 0x7f0c0244
			public const int userprofile_service_disconnectprompt_title = 2131493444;
			// aapt resource value: 0x7f0c0245
			public const int userprofile_service_openapp = 2131493445;
			// aapt resource value: 0x7f0c023e
			public const int userprofile_services_addnew = 2131493438;
			// aapt resource value: 0x7f0c0246
			public const int userprofile_streamingservices_header = 2131493446;
			// aapt resource value: 0x7f0c0247
			public const int userprofile_title = 2131493447;
			// aapt resource value: 0x7f0c0248
			public const int userprofile_updatemusicprofile = 2131493448;
			// aapt resource value: 0x7f0c0249
			public const int verifymobile_coderesent_body = 2131493449;
			// aapt resource value: 0x7f0c024a
			public const int verifymobile_coderesent_title = 2131493450;
			// aapt resource value: 0x7f0c024b
			public const int verifymobile_done = 2131493451;
			// aapt resource value: 0x7f0c024c
			public const int verifymobile_incorrectcode_body = 2131493452;
			// aapt resource value: 0x7f0c024d
			public const int verifymobile_viewtitle = 2131493453;
		}
	}
}
#pragma warning restore 1591
