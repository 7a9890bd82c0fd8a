#pragma warning disable 1591

namespace Raldalia.Core.Domain.Strings
{
    /// <summary>
    ///   This class contains methods to retrieve the localised version of all strings used within
    ///   the Raldalia application's code. This should be set with the <see cref="StringLoader"/>.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Transation.tt", "1")]
    public class Translation
    {

        private static Teltetec.Core.Infrastructure.Strings.IStringLoader _stringLoader;
        public static Teltetec.Core.Infrastructure.Strings.IStringLoader StringLoader
        {
            get 
            { 
                return _stringLoader;
            }

            set 
            {
                _stringLoader = value; 
            }
        }

        
  		/// Raldalia
        public static string about_app{ get{ return StringLoader.GetString("about_app"); } }
  		
  		/// Privacy policy
        public static string about_app_privacy{ get{ return StringLoader.GetString("about_app_privacy"); } }
  		
  		/// Terms and conditions
        public static string about_app_termsandconditions{ get{ return StringLoader.GetString("about_app_termsandconditions"); } }
  		
  		/// Third party attribution
        public static string about_app_thirdparty{ get{ return StringLoader.GetString("about_app_thirdparty"); } }
  		
  		/// Version
        public static string about_app_version{ get{ return StringLoader.GetString("about_app_version"); } }
  		
  		/// albums
        public static string allalbums_header{ get{ return StringLoader.GetString("allalbums_header"); } }
  		
  		/// artists
        public static string allartists_header{ get{ return StringLoader.GetString("allartists_header"); } }
  		
  		/// playlists
        public static string allplaylists_header{ get{ return StringLoader.GetString("allplaylists_header"); } }
  		
  		/// tracks
        public static string alltracks_header{ get{ return StringLoader.GetString("alltracks_header"); } }
  		
  		/// Raldalia Connect
        public static string app_name{ get{ return StringLoader.GetString("app_name"); } }
  		
  		/// Cancel artist selection?
        public static string artist_selection_backout_cancel{ get{ return StringLoader.GetString("artist_selection_backout_cancel"); } }
  		
  		/// You can always come back at a later date.
        public static string artist_selection_backout_msgbody{ get{ return StringLoader.GetString("artist_selection_backout_msgbody"); } }
  		
  		/// Abort music profile?
        public static string artist_selection_backout_msgtitle{ get{ return StringLoader.GetString("artist_selection_backout_msgtitle"); } }
  		
  		/// Stay here
        public static string artist_selection_backout_stay{ get{ return StringLoader.GetString("artist_selection_backout_stay"); } }
  		
  		/// Add at least {0} more {1} artist to continue.
        public static string artist_selection_find_minimum_artists{ get{ return StringLoader.GetString("artist_selection_find_minimum_artists"); } }
  		
  		/// Show me more artists like
        public static string artist_selection_find_more_artists{ get{ return StringLoader.GetString("artist_selection_find_more_artists"); } }
  		
  		/// Done
        public static string artist_selection_finished_button{ get{ return StringLoader.GetString("artist_selection_finished_button"); } }
  		
  		/// Browse by genre
        public static string artist_selection_genre_suggestions_button{ get{ return StringLoader.GetString("artist_selection_genre_suggestions_button"); } }
  		
  		/// Search artists
        public static string artist_selection_search_placeholder{ get{ return StringLoader.GetString("artist_selection_search_placeholder"); } }
  		
  		/// Auxiliary
        public static string audio_source_aux{ get{ return StringLoader.GetString("audio_source_aux"); } }
  		
  		/// Bluetooth
        public static string audio_source_bluetooth{ get{ return StringLoader.GetString("audio_source_bluetooth"); } }
  		
  		/// Connected
        public static string audio_source_connected{ get{ return StringLoader.GetString("audio_source_connected"); } }
  		
  		/// HDMI
        public static string audio_source_hdmi{ get{ return StringLoader.GetString("audio_source_hdmi"); } }
  		
  		/// In use
        public static string audio_source_in_use{ get{ return StringLoader.GetString("audio_source_in_use"); } }
  		
  		/// Optical
        public static string audio_source_optical{ get{ return StringLoader.GetString("audio_source_optical"); } }
  		
  		/// No source detected
        public static string audio_source_unconnected{ get{ return StringLoader.GetString("audio_source_unconnected"); } }
  		
  		/// USB
        public static string audio_source_usb{ get{ return StringLoader.GetString("audio_source_usb"); } }
  		
  		/// services
        public static string browse_services_header{ get{ return StringLoader.GetString("browse_services_header"); } }
  		
  		/// CANCEL
        public static string changeemail_closebutton{ get{ return StringLoader.GetString("changeemail_closebutton"); } }
  		
  		/// This email address is already in use.
        public static string changeemail_emailalreadyused{ get{ return StringLoader.GetString("changeemail_emailalreadyused"); } }
  		
  		/// Please enter a new email address
        public static string changeemail_instructions{ get{ return StringLoader.GetString("changeemail_instructions"); } }
  		
  		/// SUBMIT
        public static string changeemail_submitbutton{ get{ return StringLoader.GetString("changeemail_submitbutton"); } }
  		
  		/// Email address successfully changed.
        public static string changeemail_successmessage{ get{ return StringLoader.GetString("changeemail_successmessage"); } }
  		
  		/// Change email address
        public static string changeemail_viewtitle{ get{ return StringLoader.GetString("changeemail_viewtitle"); } }
  		
  		/// This mobile number already exists in our system.
        public static string changemobile_numberalreadyused{ get{ return StringLoader.GetString("changemobile_numberalreadyused"); } }
  		
  		/// Please sign in to the app using your new account to continue.
        public static string changemobile_success_body{ get{ return StringLoader.GetString("changemobile_success_body"); } }
  		
  		/// Mobile number successfully changed.
        public static string changemobile_success_title{ get{ return StringLoader.GetString("changemobile_success_title"); } }
  		
  		/// UPDATE
        public static string changemobile_updatebutton{ get{ return StringLoader.GetString("changemobile_updatebutton"); } }
  		
  		/// Change mobile number
        public static string changemobile_viewtitle{ get{ return StringLoader.GetString("changemobile_viewtitle"); } }
  		
  		/// Connected services
        public static string changeservice_viewtitle{ get{ return StringLoader.GetString("changeservice_viewtitle"); } }
  		
  		/// Which service do you usually listen to?
        public static string chooseservice_title{ get{ return StringLoader.GetString("chooseservice_title"); } }
  		
  		/// Check the speakers are on and connected to the same network as this device. If the speakers are already set up or if there’s a fault with your network, try the Search Again button below.
        public static string choosespeaker_none_found{ get{ return StringLoader.GetString("choosespeaker_none_found"); } }
  		
  		/// Why can't I see my Xeo?
        public static string choosespeaker_not_found_body{ get{ return StringLoader.GetString("choosespeaker_not_found_body"); } }
  		
  		/// Find out more about Spotify Connect
        public static string choosespeaker_not_found_spotifyconnect_link{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_link"); } }
  		
  		/// Open the Spotify app
        public static string choosespeaker_not_found_spotifyconnect_point_1{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_point_1"); } }
  		
  		/// 1.
        public static string choosespeaker_not_found_spotifyconnect_point_1_number{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_point_1_number"); } }
  		
  		/// Tap the connection icon
        public static string choosespeaker_not_found_spotifyconnect_point_2{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_point_2"); } }
  		
  		/// 2.
        public static string choosespeaker_not_found_spotifyconnect_point_2_number{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_point_2_number"); } }
  		
  		/// Then select your Xeo
        public static string choosespeaker_not_found_spotifyconnect_point_3{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_point_3"); } }
  		
  		/// 3.
        public static string choosespeaker_not_found_spotifyconnect_point_3_number{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_point_3_number"); } }
  		
  		/// Play music on Xeo BR 33 | 45
        public static string choosespeaker_not_found_spotifyconnect_subtitle{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_subtitle"); } }
  		
  		/// Use the Spotify app
        public static string choosespeaker_not_found_spotifyconnect_text{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_text"); } }
  		
  		/// How to play music on Xeo
        public static string choosespeaker_not_found_spotifyconnect_title{ get{ return StringLoader.GetString("choosespeaker_not_found_spotifyconnect_title"); } }
  		
  		/// No speakers found
        public static string choosespeaker_not_found_title{ get{ return StringLoader.GetString("choosespeaker_not_found_title"); } }
  		
  		/// How to play music on Xeo
        public static string choosespeaker_open_spotify_button{ get{ return StringLoader.GetString("choosespeaker_open_spotify_button"); } }
  		
  		/// Searching…
        public static string choosespeaker_searching{ get{ return StringLoader.GetString("choosespeaker_searching"); } }
  		
  		/// Choose your Raldalia speakers
        public static string choosespeaker_title{ get{ return StringLoader.GetString("choosespeaker_title"); } }
  		
  		/// Play album
        public static string details_album_launchertext{ get{ return StringLoader.GetString("details_album_launchertext"); } }
  		
  		/// Artist albums
        public static string details_artist_albums{ get{ return StringLoader.GetString("details_artist_albums"); } }
  		
  		/// {0} songs.
        public static string details_artist_album_trackcount{ get{ return StringLoader.GetString("details_artist_album_trackcount"); } }
  		
  		/// {0} songs
        public static string details_artist_album_trackcount_nodate{ get{ return StringLoader.GetString("details_artist_album_trackcount_nodate"); } }
  		
  		/// Biography
        public static string details_artist_biography{ get{ return StringLoader.GetString("details_artist_biography"); } }
  		
  		/// READ LESS
        public static string details_artist_biography_readless{ get{ return StringLoader.GetString("details_artist_biography_readless"); } }
  		
  		/// READ MORE
        public static string details_artist_biography_readmore{ get{ return StringLoader.GetString("details_artist_biography_readmore"); } }
  		
  		/// Start artist radio
        public static string details_artist_launchertext{ get{ return StringLoader.GetString("details_artist_launchertext"); } }
  		
  		/// Artist playlists
        public static string details_artist_playlists{ get{ return StringLoader.GetString("details_artist_playlists"); } }
  		
  		/// Related artists
        public static string details_artist_relatedartists{ get{ return StringLoader.GetString("details_artist_relatedartists"); } }
  		
  		/// Top songs
        public static string details_artist_songs{ get{ return StringLoader.GetString("details_artist_songs"); } }
  		
  		/// Artist
        public static string details_artist_subtitle{ get{ return StringLoader.GetString("details_artist_subtitle"); } }
  		
  		/// OK
        public static string details_launcher_dialog_buttontext{ get{ return StringLoader.GetString("details_launcher_dialog_buttontext"); } }
  		
  		/// It will be played back using the source app.
        public static string details_launcher_dialog_genericbody{ get{ return StringLoader.GetString("details_launcher_dialog_genericbody"); } }
  		
  		/// Play from source
        public static string details_launcher_dialog_heading{ get{ return StringLoader.GetString("details_launcher_dialog_heading"); } }
  		
  		/// Your playback will be resumed once this source app takes control.
        public static string details_launcher_dialog_playmebody{ get{ return StringLoader.GetString("details_launcher_dialog_playmebody"); } }
  		
  		/// Play playlist
        public static string details_playlist_launchertext{ get{ return StringLoader.GetString("details_playlist_launchertext"); } }
  		
  		/// Just hit play and let us do the selecting for you. We'll curate a playlist based on your chosen artists. If you want to hear something else, just keep hitting skip!
        public static string details_playme_introduction{ get{ return StringLoader.GetString("details_playme_introduction"); } }
  		
  		/// Play Random Playlist
        public static string details_playme_launchertext{ get{ return StringLoader.GetString("details_playme_launchertext"); } }
  		
  		/// Your Profile
        public static string details_playme_subtitle{ get{ return StringLoader.GetString("details_playme_subtitle"); } }
  		
  		/// What exactly IS an Intelligent Radio Station, then?
        public static string details_radio_info{ get{ return StringLoader.GetString("details_radio_info"); } }
  		
  		/// Intelligent radio station
        public static string details_radio_subtitle{ get{ return StringLoader.GetString("details_radio_subtitle"); } }
  		
  		/// Send Raldalia Connect logs
        public static string diagnostics_sendlogs{ get{ return StringLoader.GetString("diagnostics_sendlogs"); } }
  		
  		/// Raldalia Connect log sent: {0}
        public static string diagnostics_sendlogs_dialogbody_failure{ get{ return StringLoader.GetString("diagnostics_sendlogs_dialogbody_failure"); } }
  		
  		/// Thank you. Raldalia Connect log sent: {0}
        public static string diagnostics_sendlogs_dialogbody_success{ get{ return StringLoader.GetString("diagnostics_sendlogs_dialogbody_success"); } }
  		
  		/// APP DIAGNOSTICS
        public static string diagnostics_sendlogs_dialogtitle{ get{ return StringLoader.GetString("diagnostics_sendlogs_dialogtitle"); } }
  		
  		/// Equaliser Settings
        public static string eqsetting_viewtitle{ get{ return StringLoader.GetString("eqsetting_viewtitle"); } }
  		
  		/// You need to be signed in to at least one service to explore music.
        public static string error_noaccounts_body{ get{ return StringLoader.GetString("error_noaccounts_body"); } }
  		
  		/// No Streaming Services
        public static string error_noaccounts_title{ get{ return StringLoader.GetString("error_noaccounts_title"); } }
  		
  		/// Find your favourite albums in full HD
        public static string favourites_empty_albums_subtitle{ get{ return StringLoader.GetString("favourites_empty_albums_subtitle"); } }
  		
  		/// No Favourite Albums
        public static string favourites_empty_albums_title{ get{ return StringLoader.GetString("favourites_empty_albums_title"); } }
  		
  		/// Your favourite artists will appear here
        public static string favourites_empty_artists_subtitle{ get{ return StringLoader.GetString("favourites_empty_artists_subtitle"); } }
  		
  		/// No Favourite Artists
        public static string favourites_empty_artists_title{ get{ return StringLoader.GetString("favourites_empty_artists_title"); } }
  		
  		/// Your favourite genres will appear here
        public static string favourites_empty_genres_subtitle{ get{ return StringLoader.GetString("favourites_empty_genres_subtitle"); } }
  		
  		/// No Favourite Genres
        public static string favourites_empty_genres_title{ get{ return StringLoader.GetString("favourites_empty_genres_title"); } }
  		
  		/// Your favourite playlists will appear here
        public static string favourites_empty_playlists_subtitle{ get{ return StringLoader.GetString("favourites_empty_playlists_subtitle"); } }
  		
  		/// No Favourite Playlists
        public static string favourites_empty_playlists_title{ get{ return StringLoader.GetString("favourites_empty_playlists_title"); } }
  		
  		/// Your favourite radio stations will appear here
        public static string favourites_empty_radio_subtitle{ get{ return StringLoader.GetString("favourites_empty_radio_subtitle"); } }
  		
  		/// No Favourite Radio Stations
        public static string favourites_empty_radio_title{ get{ return StringLoader.GetString("favourites_empty_radio_title"); } }
  		
  		/// Find your favourite tracks in full HD
        public static string favourites_empty_tracks_subtitle{ get{ return StringLoader.GetString("favourites_empty_tracks_subtitle"); } }
  		
  		/// No Favourite Tracks
        public static string favourites_empty_tracks_title{ get{ return StringLoader.GetString("favourites_empty_tracks_title"); } }
  		
  		/// FAVOURITES
        public static string favourites_profile_title{ get{ return StringLoader.GetString("favourites_profile_title"); } }
  		
  		/// Verifying ...
        public static string firmware_udpate_state_verifying{ get{ return StringLoader.GetString("firmware_udpate_state_verifying"); } }
  		
  		/// Your speakers are updating ...
        public static string firmware_updates_updating_title{ get{ return StringLoader.GetString("firmware_updates_updating_title"); } }
  		
  		/// Your speakers are now running the latest version of the system software.
        public static string firmware_update_complete_body{ get{ return StringLoader.GetString("firmware_update_complete_body"); } }
  		
  		/// CLOSE
        public static string firmware_update_complete_button{ get{ return StringLoader.GetString("firmware_update_complete_button"); } }
  		
  		/// Your speakers are updated
        public static string firmware_update_complete_title{ get{ return StringLoader.GetString("firmware_update_complete_title"); } }
  		
  		/// The update failed
        public static string firmware_update_error{ get{ return StringLoader.GetString("firmware_update_error"); } }
  		
  		/// Download failed.Please re-download.
        public static string firmware_update_state_downloadfail{ get{ return StringLoader.GetString("firmware_update_state_downloadfail"); } }
  		
  		/// Downloading list ...
        public static string firmware_update_state_downloadinglist{ get{ return StringLoader.GetString("firmware_update_state_downloadinglist"); } }
  		
  		/// Downloading ...
        public static string firmware_update_state_DownloadingUpdate{ get{ return StringLoader.GetString("firmware_update_state_DownloadingUpdate"); } }
  		
  		/// Download list failed.Please retry.
        public static string firmware_update_state_downloadlistfail{ get{ return StringLoader.GetString("firmware_update_state_downloadlistfail"); } }
  		
  		/// Downloaded list successfully!
        public static string firmware_update_state_downloadlistsucess{ get{ return StringLoader.GetString("firmware_update_state_downloadlistsucess"); } }
  		
  		/// Factory Reset.
        public static string firmware_update_state_factoryreset{ get{ return StringLoader.GetString("firmware_update_state_factoryreset"); } }
  		
  		/// The package is wrong,please re-download.
        public static string firmware_update_state_packagebroken{ get{ return StringLoader.GetString("firmware_update_state_packagebroken"); } }
  		
  		/// System Success.
        public static string firmware_update_state_Sucess{ get{ return StringLoader.GetString("firmware_update_state_Sucess"); } }
  		
  		/// Updating ...
        public static string firmware_update_state_Updating{ get{ return StringLoader.GetString("firmware_update_state_Updating"); } }
  		
  		/// Upgrade to recovery.
        public static string firmware_update_state_upgraderecovery{ get{ return StringLoader.GetString("firmware_update_state_upgraderecovery"); } }
  		
  		/// Upload onto control device failed, mudule will enter low power mode.
        public static string firmware_update_state_uploadfail{ get{ return StringLoader.GetString("firmware_update_state_uploadfail"); } }
  		
  		/// Version too low.
        public static string firmware_update_state_versionlow{ get{ return StringLoader.GetString("firmware_update_state_versionlow"); } }
  		
  		/// Wait application to confirm upgrade.
        public static string firmware_update_state_waitupgrade{ get{ return StringLoader.GetString("firmware_update_state_waitupgrade"); } }
  		
  		/// Updating ...
        public static string firmware_update_status_uploadingpackage{ get{ return StringLoader.GetString("firmware_update_status_uploadingpackage"); } }
  		
  		/// Checking for updates ...
        public static string firmware_update_status_waitcontrol{ get{ return StringLoader.GetString("firmware_update_status_waitcontrol"); } }
  		
  		/// Your speakers need updating. Please check the speaker settings screen to apply the update.
        public static string firmware_update_updatedialog_body{ get{ return StringLoader.GetString("firmware_update_updatedialog_body"); } }
  		
  		/// NEW UPDATE AVAILABLE
        public static string firmware_update_updatedialog_title{ get{ return StringLoader.GetString("firmware_update_updatedialog_title"); } }
  		
  		/// {0}
        public static string firmware_update_updatesdialog_body{ get{ return StringLoader.GetString("firmware_update_updatesdialog_body"); } }
  		
  		/// SEND INSTRUCTIONS
        public static string forgotpassword_button_text{ get{ return StringLoader.GetString("forgotpassword_button_text"); } }
  		
  		/// Enter your email address and we will send you instructions on how to recover your password.
        public static string forgotpassword_instructiontext{ get{ return StringLoader.GetString("forgotpassword_instructiontext"); } }
  		
  		/// Forgot Password
        public static string forgotpassword_title{ get{ return StringLoader.GetString("forgotpassword_title"); } }
  		
  		/// A password recovery email has been sent to your email address. If you do not receive this email and you would like to continue with the password recovery please contact support.
        public static string forgottenpassword_successmessage_body{ get{ return StringLoader.GetString("forgottenpassword_successmessage_body"); } }
  		
  		/// It will take you straight to the 'Now Playing' screen.
        public static string ftu_finish_complete{ get{ return StringLoader.GetString("ftu_finish_complete"); } }
  		
  		/// PLAY MUSIC NOW
        public static string ftu_finish_musicnow{ get{ return StringLoader.GetString("ftu_finish_musicnow"); } }
  		
  		/// No I'll Do It Later
        public static string ftu_general_later{ get{ return StringLoader.GetString("ftu_general_later"); } }
  		
  		/// NO THANKS
        public static string ftu_general_nothanks{ get{ return StringLoader.GetString("ftu_general_nothanks"); } }
  		
  		/// YES
        public static string ftu_general_yes{ get{ return StringLoader.GetString("ftu_general_yes"); } }
  		
  		/// Would you like to be kept up to date with news and music updates from Raldalia? You can unsubscribe at any time.
        public static string ftu_marketing_subscribe_offer{ get{ return StringLoader.GetString("ftu_marketing_subscribe_offer"); } }
  		
  		/// Now set-up presets on your Xeo BR 27.
        public static string ftu_presets_personalise{ get{ return StringLoader.GetString("ftu_presets_personalise"); } }
  		
  		/// SET UP PRESETS
        public static string ftu_presets_personalise_cta{ get{ return StringLoader.GetString("ftu_presets_personalise_cta"); } }
  		
  		/// Great! Next we'll work out your music profile. This profile helps power our machine learning algorithms to create automated playlists and recommended music for (you guessed it!) you!
        public static string ftu_profile_intro{ get{ return StringLoader.GetString("ftu_profile_intro"); } }
  		
  		/// Your Xeo BR 27 speaker is now set-up and your music profile is complete. Don't forget, you can create a music profile for each user. And don't worry, even though your speakers are now set-up, you can add more later.
        public static string ftu_profile_usermsg_complete{ get{ return StringLoader.GetString("ftu_profile_usermsg_complete"); } }
  		
  		/// We found an account linked to {0}
        public static string ftu_register_accountexists{ get{ return StringLoader.GetString("ftu_register_accountexists"); } }
  		
  		/// You must be at least 16 years old.
        public static string ftu_register_age{ get{ return StringLoader.GetString("ftu_register_age"); } }
  		
  		/// Register and sign in
        public static string ftu_register_choice_existingaccountregister{ get{ return StringLoader.GetString("ftu_register_choice_existingaccountregister"); } }
  		
  		/// Sign in already
        public static string ftu_register_choice_existingaccountsignin{ get{ return StringLoader.GetString("ftu_register_choice_existingaccountsignin"); } }
  		
  		/// How would you like to register?
        public static string ftu_register_choose{ get{ return StringLoader.GetString("ftu_register_choose"); } }
  		
  		/// Email
        public static string ftu_register_emailaddress{ get{ return StringLoader.GetString("ftu_register_emailaddress"); } }
  		
  		/// Email address invalid
        public static string ftu_register_emailaddress_formaterror{ get{ return StringLoader.GetString("ftu_register_emailaddress_formaterror"); } }
  		
  		/// Registration failed
        public static string ftu_register_failed_messagetitle{ get{ return StringLoader.GetString("ftu_register_failed_messagetitle"); } }
  		
  		/// Forgotten password
        public static string ftu_register_forgottenpassword{ get{ return StringLoader.GetString("ftu_register_forgottenpassword"); } }
  		
  		/// Raldalia recommendations and offers
        public static string ftu_register_marketing{ get{ return StringLoader.GetString("ftu_register_marketing"); } }
  		
  		/// Yes, I would like to receive marketing communications from Raldalia. I understand that I can unsubscribe at any time.
        public static string ftu_register_marketing_subscribe{ get{ return StringLoader.GetString("ftu_register_marketing_subscribe"); } }
  		
  		/// Password
        public static string ftu_register_password{ get{ return StringLoader.GetString("ftu_register_password"); } }
  		
  		/// Password invalid
        public static string ftu_register_passwordinvalid{ get{ return StringLoader.GetString("ftu_register_passwordinvalid"); } }
  		
  		/// Registration successful
        public static string ftu_register_success{ get{ return StringLoader.GetString("ftu_register_success"); } }
  		
  		/// Registration failed
        public static string ftu_register_unknownerror{ get{ return StringLoader.GetString("ftu_register_unknownerror"); } }
  		
  		/// You're taking out one of the following services: {0}
        public static string ftu_service_freetrial_intro{ get{ return StringLoader.GetString("ftu_service_freetrial_intro"); } }
  		
  		/// Now you need to link your music to your Xeo BR 27.
        public static string ftu_service_intro_noserviceslinked{ get{ return StringLoader.GetString("ftu_service_intro_noserviceslinked"); } }
  		
  		/// You have linked the following service: {0}
        public static string ftu_service_intro_serviceslinked{ get{ return StringLoader.GetString("ftu_service_intro_serviceslinked"); } }
  		
  		/// Would you like to link another
        public static string ftu_service_linkanother{ get{ return StringLoader.GetString("ftu_service_linkanother"); } }
  		
  		/// Linked {0} service
        public static string ftu_service_success{ get{ return StringLoader.GetString("ftu_service_success"); } }
  		
  		/// Linked {0} and {1} services
        public static string ftu_service_success_allservices{ get{ return StringLoader.GetString("ftu_service_success_allservices"); } }
  		
  		/// There was an error while accessing your accounts.
        public static string ftu_service_unknownerror{ get{ return StringLoader.GetString("ftu_service_unknownerror"); } }
  		
  		/// Your music can now be streamed over your speaker system when you’re at home and controlled right here, all from a single app.
        public static string ftu_service_usermsg_linkanother{ get{ return StringLoader.GetString("ftu_service_usermsg_linkanother"); } }
  		
  		/// You have now signed in with {0}.
        public static string ftu_service_usermsg_signin{ get{ return StringLoader.GetString("ftu_service_usermsg_signin"); } }
  		
  		/// You already have an account.
        public static string ftu_signin_already_registered{ get{ return StringLoader.GetString("ftu_signin_already_registered"); } }
  		
  		/// Sign in with email address
        public static string ftu_signin_choice_email{ get{ return StringLoader.GetString("ftu_signin_choice_email"); } }
  		
  		/// New account
        public static string ftu_signin_choice_register{ get{ return StringLoader.GetString("ftu_signin_choice_register"); } }
  		
  		/// Existing account
        public static string ftu_signin_choice_signin{ get{ return StringLoader.GetString("ftu_signin_choice_signin"); } }
  		
  		/// Do you have an account?
        public static string ftu_signin_choose{ get{ return StringLoader.GetString("ftu_signin_choose"); } }
  		
  		/// Email
        public static string ftu_signin_emailaddress{ get{ return StringLoader.GetString("ftu_signin_emailaddress"); } }
  		
  		/// Sign in failed
        public static string ftu_signin_failed_messagetitle{ get{ return StringLoader.GetString("ftu_signin_failed_messagetitle"); } }
  		
  		/// Authentication was cancelled.
        public static string ftu_signin_federation_cancelled{ get{ return StringLoader.GetString("ftu_signin_federation_cancelled"); } }
  		
  		/// Sign in or create a new account.
        public static string ftu_signin_intro{ get{ return StringLoader.GetString("ftu_signin_intro"); } }
  		
  		/// Password
        public static string ftu_signin_password{ get{ return StringLoader.GetString("ftu_signin_password"); } }
  		
  		/// Welcome! You are signed in.
        public static string ftu_signin_success{ get{ return StringLoader.GetString("ftu_signin_success"); } }
  		
  		/// Unexpected sign in error(2)
        public static string ftu_signin_unknownerror{ get{ return StringLoader.GetString("ftu_signin_unknownerror"); } }
  		
  		/// Need to help identifying your speaker?
        public static string ftu_speakersetup_help{ get{ return StringLoader.GetString("ftu_speakersetup_help"); } }
  		
  		/// Want to know more about how to identify your speaker and set it up and the various functions that it is capable of?
        public static string ftu_speakersetup_helptext{ get{ return StringLoader.GetString("ftu_speakersetup_helptext"); } }
  		
  		/// More info
        public static string ftu_speakersetup_help_button1{ get{ return StringLoader.GetString("ftu_speakersetup_help_button1"); } }
  		
  		/// No thanks
        public static string ftu_speakersetup_help_button2{ get{ return StringLoader.GetString("ftu_speakersetup_help_button2"); } }
  		
  		/// Now we'll match up your streaming music service with your speaker. 
		/// When you first turned on your BR speakers you should have heard 
		/// a voice announce that it is waiting for stream. If you did then 
		/// you just need to complete a few brief steps to link up your 
		/// speaker to your account.
        public static string ftu_speakersetup_pairing{ get{ return StringLoader.GetString("ftu_speakersetup_pairing"); } }
  		
  		/// More info
        public static string ftu_speakersetup_pairing_button1{ get{ return StringLoader.GetString("ftu_speakersetup_pairing_button1"); } }
  		
  		/// Next, please
        public static string ftu_speakersetup_pairing_button2{ get{ return StringLoader.GetString("ftu_speakersetup_pairing_button2"); } }
  		
  		/// Your Xeo is currently connected to your router in air playmode. This means that it will not be captured by the connect app’s setup procedure. Please put it back into air mode.
        public static string ftu_speaker_airplanemode{ get{ return StringLoader.GetString("ftu_speaker_airplanemode"); } }
  		
  		/// Your speaker was successfully added.
        public static string ftu_speaker_airplaycomplete{ get{ return StringLoader.GetString("ftu_speaker_airplaycomplete"); } }
  		
  		/// We found your brand-new speaker already on the network!
        public static string ftu_speaker_airplayfound{ get{ return StringLoader.GetString("ftu_speaker_airplayfound"); } }
  		
  		/// The setup was cancelled. A change of speaker or Wi-Fi network was detected.
        public static string ftu_speaker_cancelled{ get{ return StringLoader.GetString("ftu_speaker_cancelled"); } }
  		
  		/// If you have not already done so, you also need to connect your device to the Wi-Fi network you plan to use with the speaker first.
        public static string ftu_speaker_changewifinetwork{ get{ return StringLoader.GetString("ftu_speaker_changewifinetwork"); } }
  		
  		/// Skip to new user screens
        public static string ftu_speaker_choice_continuewithoutfixing{ get{ return StringLoader.GetString("ftu_speaker_choice_continuewithoutfixing"); } }
  		
  		/// Set up a speaker
        public static string ftu_speaker_choice_setupnew{ get{ return StringLoader.GetString("ftu_speaker_choice_setupnew"); } }
  		
  		/// A device previously added has gone offline, the setup cannot continue.
        public static string ftu_speaker_devicelost{ get{ return StringLoader.GetString("ftu_speaker_devicelost"); } }
  		
  		/// Fix this
        public static string ftu_speaker_fixthis{ get{ return StringLoader.GetString("ftu_speaker_fixthis"); } }
  		
  		/// We'll help you set up the speakers using the Raldalia Connect app.
        public static string ftu_speaker_intro{ get{ return StringLoader.GetString("ftu_speaker_intro"); } }
  		
  		/// The speaker needed would setup can no longer be found.
        public static string ftu_speaker_nolongerfound{ get{ return StringLoader.GetString("ftu_speaker_nolongerfound"); } }
  		
  		/// Searching the network for a newly added speaker.
        public static string ftu_speaker_searchdiscovered{ get{ return StringLoader.GetString("ftu_speaker_searchdiscovered"); } }
  		
  		/// Connection failed.
        public static string ftu_speaker_searchfailed{ get{ return StringLoader.GetString("ftu_speaker_searchfailed"); } }
  		
  		/// Searching ...
        public static string ftu_speaker_searching{ get{ return StringLoader.GetString("ftu_speaker_searching"); } }
  		
  		/// Select Wi-Fi network
        public static string ftu_speaker_selectwifi{ get{ return StringLoader.GetString("ftu_speaker_selectwifi"); } }
  		
  		/// Press Next and wait for your speakers to be found. You can have a cup of tea in the meantime. For now, find your first speaker, then Xeo BR 27 or Xeo BR 35 but wait for our next screen to setup other speakers.
        public static string ftu_speaker_setupinstructions{ get{ return StringLoader.GetString("ftu_speaker_setupinstructions"); } }
  		
  		/// Failed to set up new speaker.
        public static string ftu_speaker_setupnewfailed{ get{ return StringLoader.GetString("ftu_speaker_setupnewfailed"); } }
  		
  		/// Automatically switch to an available network?
        public static string ftu_speaker_smartwifiswitch{ get{ return StringLoader.GetString("ftu_speaker_smartwifiswitch"); } }
  		
  		/// Setup your new speakers through the Raldalia Connect application.
		/// NOTE: You must complete this step For EACH PAIR OF SPEAKERS
        public static string ftu_speaker_usermsg_setupspeaker{ get{ return StringLoader.GetString("ftu_speaker_usermsg_setupspeaker"); } }
  		
  		/// Unable to connect to network, please switch to air mode.
        public static string ftu_speaker_wififailed{ get{ return StringLoader.GetString("ftu_speaker_wififailed"); } }
  		
  		/// Wi-Fi password:
        public static string ftu_speaker_wifipassword{ get{ return StringLoader.GetString("ftu_speaker_wifipassword"); } }
  		
  		/// Switched to network {0}.
        public static string ftu_speaker_wifisuccess{ get{ return StringLoader.GetString("ftu_speaker_wifisuccess"); } }
  		
  		/// Albums
        public static string general_albums{ get{ return StringLoader.GetString("general_albums"); } }
  		
  		/// Artists
        public static string general_artists{ get{ return StringLoader.GetString("general_artists"); } }
  		
  		/// Cancel
        public static string general_cancel{ get{ return StringLoader.GetString("general_cancel"); } }
  		
  		/// Continue
        public static string general_continue{ get{ return StringLoader.GetString("general_continue"); } }
  		
  		/// Error
        public static string general_errordialog_title{ get{ return StringLoader.GetString("general_errordialog_title"); } }
  		
  		/// Genres
        public static string general_genres{ get{ return StringLoader.GetString("general_genres"); } }
  		
  		/// and
        public static string general_list_finalitemseparator{ get{ return StringLoader.GetString("general_list_finalitemseparator"); } }
  		
  		/// or
        public static string general_list_finalitemseparator_optional{ get{ return StringLoader.GetString("general_list_finalitemseparator_optional"); } }
  		
  		/// Connection error
        public static string general_networkerror_datetime{ get{ return StringLoader.GetString("general_networkerror_datetime"); } }
  		
  		/// Your request could not be completed, please try again.
        public static string general_networkerror_failure{ get{ return StringLoader.GetString("general_networkerror_failure"); } }
  		
  		/// Network error
        public static string general_networkerror_offline{ get{ return StringLoader.GetString("general_networkerror_offline"); } }
  		
  		/// Service not available
        public static string general_networkerror_service{ get{ return StringLoader.GetString("general_networkerror_service"); } }
  		
  		/// Your request could not be completed, please try again.
        public static string general_networkerror_timeout{ get{ return StringLoader.GetString("general_networkerror_timeout"); } }
  		
  		/// Authentication failure
        public static string general_networkerror_unathenticated{ get{ return StringLoader.GetString("general_networkerror_unathenticated"); } }
  		
  		/// Unexpected response
        public static string general_networkerror_unexpected{ get{ return StringLoader.GetString("general_networkerror_unexpected"); } }
  		
  		/// No
        public static string general_no{ get{ return StringLoader.GetString("general_no"); } }
  		
  		/// OK
        public static string general_ok{ get{ return StringLoader.GetString("general_ok"); } }
  		
  		/// This content is unavailable.
        public static string general_playbackerror_accountproblem{ get{ return StringLoader.GetString("general_playbackerror_accountproblem"); } }
  		
  		/// Sign in to your account
        public static string general_playbackerror_accountproblem_signinbutton{ get{ return StringLoader.GetString("general_playbackerror_accountproblem_signinbutton"); } }
  		
  		/// Content Unavailable
        public static string general_playbackerror_accountproblem_title{ get{ return StringLoader.GetString("general_playbackerror_accountproblem_title"); } }
  		
  		/// This content cannot be played using your current source.
        public static string general_playbackerror_appinstallrequired{ get{ return StringLoader.GetString("general_playbackerror_appinstallrequired"); } }
  		
  		/// Dynamic profiles are only supported by Raldalia devices.
        public static string general_playbackerror_dynamicnotsupported{ get{ return StringLoader.GetString("general_playbackerror_dynamicnotsupported"); } }
  		
  		/// Go to music profile
        public static string general_playbackerror_gotoprofilebutton{ get{ return StringLoader.GetString("general_playbackerror_gotoprofilebutton"); } }
  		
  		/// Your {0} account does not have sufficient privileges to access this content at this time.
        public static string general_playbackerror_insufficientaccount{ get{ return StringLoader.GetString("general_playbackerror_insufficientaccount"); } }
  		
  		/// Please sign in to your {0} account to continue.
        public static string general_playbackerror_requiressignin{ get{ return StringLoader.GetString("general_playbackerror_requiressignin"); } }
  		
  		/// A zone could not be set up to use that audio source, please try an alternative.
        public static string general_playbackerror_serviceerror{ get{ return StringLoader.GetString("general_playbackerror_serviceerror"); } }
  		
  		/// The requested tracks could not be played back from your music service or sources. Choose something else.
        public static string general_playbackerror_tracksmissing{ get{ return StringLoader.GetString("general_playbackerror_tracksmissing"); } }
  		
  		/// Playlists
        public static string general_playlists{ get{ return StringLoader.GetString("general_playlists"); } }
  		
  		/// Radio
        public static string general_radiostations{ get{ return StringLoader.GetString("general_radiostations"); } }
  		
  		/// See all
        public static string general_seeall{ get{ return StringLoader.GetString("general_seeall"); } }
  		
  		/// See more
        public static string general_seemore{ get{ return StringLoader.GetString("general_seemore"); } }
  		
  		/// All music
        public static string general_servicefilter_all{ get{ return StringLoader.GetString("general_servicefilter_all"); } }
  		
  		/// {0} tracks
        public static string general_trackcount_plural{ get{ return StringLoader.GetString("general_trackcount_plural"); } }
  		
  		/// {0} track
        public static string general_trackcount_singular{ get{ return StringLoader.GetString("general_trackcount_singular"); } }
  		
  		/// Tracks
        public static string general_tracks{ get{ return StringLoader.GetString("general_tracks"); } }
  		
  		/// Yes
        public static string general_yes{ get{ return StringLoader.GetString("general_yes"); } }
  		
  		/// Genre selection
        public static string genre_selection_viewtitle{ get{ return StringLoader.GetString("genre_selection_viewtitle"); } }
  		
  		/// It will now appear as an option on the Room Speakers screen and is also show in the main Speakers screen.
        public static string groupspeakers_choosename_body{ get{ return StringLoader.GetString("groupspeakers_choosename_body"); } }
  		
  		/// Your group is almost ready
        public static string groupspeakers_choosename_title{ get{ return StringLoader.GetString("groupspeakers_choosename_title"); } }
  		
  		/// C R E A T E   R O O M
        public static string groupspeakers_createbutton{ get{ return StringLoader.GetString("groupspeakers_createbutton"); } }
  		
  		/// NAME
        public static string groupspeakers_defaultname{ get{ return StringLoader.GetString("groupspeakers_defaultname"); } }
  		
  		/// +
        public static string groupspeakers_empty{ get{ return StringLoader.GetString("groupspeakers_empty"); } }
  		
  		/// Choose speakers to stream to on your Music Now screen.
        public static string groupspeakers_empty_2{ get{ return StringLoader.GetString("groupspeakers_empty_2"); } }
  		
  		/// Select the speakers you would like to group together and match their volumes.
        public static string groupspeakers_intro_subtitle{ get{ return StringLoader.GetString("groupspeakers_intro_subtitle"); } }
  		
  		/// Group Speakers
        public static string groupspeakers_intro_title{ get{ return StringLoader.GetString("groupspeakers_intro_title"); } }
  		
  		/// This group has been disbanded because the following speaker is no longer available: {0}.
        public static string groupspeakers_speakerlost_body{ get{ return StringLoader.GetString("groupspeakers_speakerlost_body"); } }
  		
  		/// Group Lost
        public static string groupspeakers_speakerlost_title{ get{ return StringLoader.GetString("groupspeakers_speakerlost_title"); } }
  		
  		/// Room
        public static string groupspeakers_title{ get{ return StringLoader.GetString("groupspeakers_title"); } }
  		
  		/// Create a new room
        public static string grouptypeselection_creategroup{ get{ return StringLoader.GetString("grouptypeselection_creategroup"); } }
  		
  		/// Create a stereo pair
        public static string grouptypeselection_createstereopair{ get{ return StringLoader.GetString("grouptypeselection_createstereopair"); } }
  		
  		/// BROWSE ALL
        public static string home_browse_radio{ get{ return StringLoader.GetString("home_browse_radio"); } }
  		
  		/// ARTISTS ON {0}'S PROFILE
        public static string home_heading_artists{ get{ return StringLoader.GetString("home_heading_artists"); } }
  		
  		/// ARTISTS ON YOUR PROFILE
        public static string home_heading_artists_noprofile{ get{ return StringLoader.GetString("home_heading_artists_noprofile"); } }
  		
  		/// BROWSE
        public static string home_heading_browse{ get{ return StringLoader.GetString("home_heading_browse"); } }
  		
  		/// Your Playlists {0}
        public static string home_heading_playlists{ get{ return StringLoader.GetString("home_heading_playlists"); } }
  		
  		/// PLAY ME...
        public static string home_heading_playme{ get{ return StringLoader.GetString("home_heading_playme"); } }
  		
  		/// YOUR RECOMMENDED RADIO {0}
        public static string home_heading_radio_noprofile{ get{ return StringLoader.GetString("home_heading_radio_noprofile"); } }
  		
  		/// RECOMMENDED RADIO FOR {0}
        public static string home_heading_recommendedradio{ get{ return StringLoader.GetString("home_heading_recommendedradio"); } }
  		
  		/// {0}'s PLAYLISTS
        public static string home_heading_serviceplaylists{ get{ return StringLoader.GetString("home_heading_serviceplaylists"); } }
  		
  		/// RE-LOAD
        public static string home_load_failed_reload{ get{ return StringLoader.GetString("home_load_failed_reload"); } }
  		
  		/// This card could not be shown
        public static string home_load_failed_title{ get{ return StringLoader.GetString("home_load_failed_title"); } }
  		
  		/// Open Spotify
        public static string home_open_spotify_button{ get{ return StringLoader.GetString("home_open_spotify_button"); } }
  		
  		/// ADD ARTISTS YOU LIKE
        public static string home_playme_noprofile_addartists{ get{ return StringLoader.GetString("home_playme_noprofile_addartists"); } }
  		
  		/// Choose your favourite artists
        public static string home_playme_noprofile_title{ get{ return StringLoader.GetString("home_playme_noprofile_title"); } }
  		
  		/// Email.
        public static string login_email_field{ get{ return StringLoader.GetString("login_email_field"); } }
  		
  		/// Login using your email.
        public static string login_email_title{ get{ return StringLoader.GetString("login_email_title"); } }
  		
  		/// There is already an account registered to {0}.
        public static string login_error_alreadyregistered_body{ get{ return StringLoader.GetString("login_error_alreadyregistered_body"); } }
  		
  		/// Log in with another provider.
        public static string login_federation_title{ get{ return StringLoader.GetString("login_federation_title"); } }
  		
  		/// I have forgotten my password.
        public static string login_forgotpassword_link{ get{ return StringLoader.GetString("login_forgotpassword_link"); } }
  		
  		/// Full name.
        public static string login_name_field{ get{ return StringLoader.GetString("login_name_field"); } }
  		
  		/// Password.
        public static string login_password_field{ get{ return StringLoader.GetString("login_password_field"); } }
  		
  		/// Sign In.
        public static string login_statebutton_signin{ get{ return StringLoader.GetString("login_statebutton_signin"); } }
  		
  		/// Sign up for a free Raldalia Connect account.
        public static string login_statebutton_signup{ get{ return StringLoader.GetString("login_statebutton_signup"); } }
  		
  		/// Submit.
        public static string login_submit_button{ get{ return StringLoader.GetString("login_submit_button"); } }
  		
  		/// Need help connecting your speaker?
        public static string menu_raldalia_link{ get{ return StringLoader.GetString("menu_raldalia_link"); } }
  		
  		/// Help
        public static string menu_help{ get{ return StringLoader.GetString("menu_help"); } }
  		
  		/// Music
        public static string menu_music{ get{ return StringLoader.GetString("menu_music"); } }
  		
  		/// CHANGE YOUR MUSIC SELECTION
        public static string menu_music_description{ get{ return StringLoader.GetString("menu_music_description"); } }
  		
  		/// Profiles
        public static string menu_profiles{ get{ return StringLoader.GetString("menu_profiles"); } }
  		
  		/// SHARING YOUR RALDALIA CONNECT APP AND YOUR SPEAKERS?
		/// THIS IS FOR YOU. CREATE A PROFILE FOR YOU AND YOUR SPECIAL ‘COMPLEX’
        public static string menu_profiles_description{ get{ return StringLoader.GetString("menu_profiles_description"); } }
  		
  		/// Radio
        public static string menu_radio{ get{ return StringLoader.GetString("menu_radio"); } }
  		
  		/// YOU'LL LOVE IT YOUR STATION IS HERE
        public static string menu_radio_description{ get{ return StringLoader.GetString("menu_radio_description"); } }
  		
  		/// Speakers
        public static string menu_speakers{ get{ return StringLoader.GetString("menu_speakers"); } }
  		
  		/// SPEAKER VOLUME, SOUND AND GROUPING
        public static string menu_speakers_description{ get{ return StringLoader.GetString("menu_speakers_description"); } }
  		
  		/// Whatever you choose to play (even if it’s the factory preset Jazz radio!) you’ll enjoy listening on your Xeo and Raldalia Connect app.
        public static string music_now_default_description{ get{ return StringLoader.GetString("music_now_default_description"); } }
  		
  		/// JAZZ RADIO 
        public static string music_now_discovery{ get{ return StringLoader.GetString("music_now_discovery"); } }
  		
  		/// Whatever you choose to play (even if it’s the factory preset Jazz radio!) you’ll enjoy listening on your Xeo and Raldalia Connect app.
        public static string music_now_discovery_description{ get{ return StringLoader.GetString("music_now_discovery_description"); } }
  		
  		/// FAVOURITE TRACKS
        public static string music_now_favourites{ get{ return StringLoader.GetString("music_now_favourites"); } }
  		
  		/// Liking this music? Why not check my favourites?
        public static string music_now_favourites_description{ get{ return StringLoader.GetString("music_now_favourites_description"); } }
  		
  		/// Whatever you choose to play (even if it’s the factory preset Jazz radio!) you’ll enjoy listening on your Xeo and Raldalia Connect app.
        public static string music_now_genre_default_description{ get{ return StringLoader.GetString("music_now_genre_default_description"); } }
  		
  		/// Liking this music? Why not check my favourites?
        public static string music_now_genre_favourites_description{ get{ return StringLoader.GetString("music_now_genre_favourites_description"); } }
  		
  		/// Search
        public static string music_searchplaceholder{ get{ return StringLoader.GetString("music_searchplaceholder"); } }
  		
  		/// Music now
        public static string music_viewtitle{ get{ return StringLoader.GetString("music_viewtitle"); } }
  		
  		/// Do not worry! we respect your privacy. We use photos only as an avatar
        public static string NSPhotoLibraryUsageDescription{ get{ return StringLoader.GetString("NSPhotoLibraryUsageDescription"); } }
  		
  		/// Add to Preset
        public static string persona_add_to_preset_title{ get{ return StringLoader.GetString("persona_add_to_preset_title"); } }
  		
  		/// No
        public static string persona_button_no{ get{ return StringLoader.GetString("persona_button_no"); } }
  		
  		/// OK
        public static string persona_button_ok{ get{ return StringLoader.GetString("persona_button_ok"); } }
  		
  		/// Update
        public static string persona_button_update{ get{ return StringLoader.GetString("persona_button_update"); } }
  		
  		/// Failed to create music profile, please retry.
        public static string persona_create_error_body{ get{ return StringLoader.GetString("persona_create_error_body"); } }
  		
  		/// Creating failed.
        public static string persona_create_error_title{ get{ return StringLoader.GetString("persona_create_error_title"); } }
  		
  		/// Start
        public static string persona_create_new_button{ get{ return StringLoader.GetString("persona_create_new_button"); } }
  		
  		/// Next you will be asked to choose some artists that you like. 
		/// We use these choices to create a personal radio station to play 
		/// on your speakers.
        public static string persona_create_new_subtitle{ get{ return StringLoader.GetString("persona_create_new_subtitle"); } }
  		
  		/// Lets create a your first music profile.
        public static string persona_create_new_title{ get{ return StringLoader.GetString("persona_create_new_title"); } }
  		
  		/// Your music profile name has been updated.
        public static string persona_default_name{ get{ return StringLoader.GetString("persona_default_name"); } }
  		
  		/// Delete profile
        public static string persona_delete_button{ get{ return StringLoader.GetString("persona_delete_button"); } }
  		
  		/// Are you sure that you want to delete this profile? This cannot be undone.
        public static string persona_delete_confirm_body{ get{ return StringLoader.GetString("persona_delete_confirm_body"); } }
  		
  		/// Delete Profile
        public static string persona_delete_confirm_title{ get{ return StringLoader.GetString("persona_delete_confirm_title"); } }
  		
  		/// Failed to delete music profile, please retry.
        public static string persona_delete_error_body{ get{ return StringLoader.GetString("persona_delete_error_body"); } }
  		
  		/// Deleting failed.
        public static string persona_delete_error_title{ get{ return StringLoader.GetString("persona_delete_error_title"); } }
  		
  		/// Your music profile name has been updated.
        public static string persona_name_dialog_body{ get{ return StringLoader.GetString("persona_name_dialog_body"); } }
  		
  		/// Update Successful.
        public static string persona_name_dialog_title{ get{ return StringLoader.GetString("persona_name_dialog_title"); } }
  		
  		/// Profile name
        public static string persona_name_title{ get{ return StringLoader.GetString("persona_name_title"); } }
  		
  		/// Update
        public static string persona_update_button{ get{ return StringLoader.GetString("persona_update_button"); } }
  		
  		/// Failed to update music profile, please retry.
        public static string persona_update_error_body{ get{ return StringLoader.GetString("persona_update_error_body"); } }
  		
  		/// Updating failed.
        public static string persona_update_error_title{ get{ return StringLoader.GetString("persona_update_error_title"); } }
  		
  		/// ADD TO FAVOURITE ARTISTS
        public static string player_favourite_artist{ get{ return StringLoader.GetString("player_favourite_artist"); } }
  		
  		/// HIGH QUALITY
        public static string player_highquality_indicator{ get{ return StringLoader.GetString("player_highquality_indicator"); } }
  		
  		/// VIA Spotify
        public static string player_via_spotify{ get{ return StringLoader.GetString("player_via_spotify"); } }
  		
  		/// Volume
        public static string player_volume{ get{ return StringLoader.GetString("player_volume"); } }
  		
  		/// {0} tracks - {1}
        public static string playlistdetails_header_subtitle{ get{ return StringLoader.GetString("playlistdetails_header_subtitle"); } }
  		
  		/// By {0} - {1} tracks - {2}
        public static string playlistdetails_header_subtitlewithcreator{ get{ return StringLoader.GetString("playlistdetails_header_subtitlewithcreator"); } }
  		
  		/// {0} tracks
        public static string playlistdetails_trackcount{ get{ return StringLoader.GetString("playlistdetails_trackcount"); } }
  		
  		/// Playscan the album.
        public static string presets_album_description{ get{ return StringLoader.GetString("presets_album_description"); } }
  		
  		/// Playscan the album.
        public static string presets_album_description_noservice{ get{ return StringLoader.GetString("presets_album_description_noservice"); } }
  		
  		/// Playscan the artist's radio station.
        public static string presets_artist_description{ get{ return StringLoader.GetString("presets_artist_description"); } }
  		
  		/// PRESET SETUP
        public static string presets_header{ get{ return StringLoader.GetString("presets_header"); } }
  		
  		/// REPLACE PRESET
        public static string presets_header_replace{ get{ return StringLoader.GetString("presets_header_replace"); } }
  		
  		/// Play scan the playlist.
        public static string presets_playlist_description{ get{ return StringLoader.GetString("presets_playlist_description"); } }
  		
  		/// Play scan the playlist.
        public static string presets_playlist_description_noservice{ get{ return StringLoader.GetString("presets_playlist_description_noservice"); } }
  		
  		/// Playscan the intelligent radio station.
        public static string presets_radio_description{ get{ return StringLoader.GetString("presets_radio_description"); } }
  		
  		/// E X P L O R E M U S I C
        public static string radio_explore{ get{ return StringLoader.GetString("radio_explore"); } }
  		
  		/// R E C O M M E N D E D
        public static string radio_recommended{ get{ return StringLoader.GetString("radio_recommended"); } }
  		
  		/// Search music
        public static string radio_search_hint{ get{ return StringLoader.GetString("radio_search_hint"); } }
  		
  		/// Radio
        public static string radio_viewtitle{ get{ return StringLoader.GetString("radio_viewtitle"); } }
  		
  		/// Sign up with another provider.
        public static string register_federation_title{ get{ return StringLoader.GetString("register_federation_title"); } }
  		
  		/// Yes, I would like to receive marketing communications from Raldalia. I understand that I can unsubscribe at any time.
        public static string register_marketing_consent{ get{ return StringLoader.GetString("register_marketing_consent"); } }
  		
  		/// Password (minimum 8 characters).
        public static string register_password_field{ get{ return StringLoader.GetString("register_password_field"); } }
  		
  		/// Create account.
        public static string register_submit_button{ get{ return StringLoader.GetString("register_submit_button"); } }
  		
  		/// Please accept the terms and conditions
        public static string register_termsandconditions{ get{ return StringLoader.GetString("register_termsandconditions"); } }
  		
  		/// I agree to the terms and conditions.
        public static string register_termsandconditions_agree{ get{ return StringLoader.GetString("register_termsandconditions_agree"); } }
  		
  		/// The email address is already registered with a different service.
        public static string register_terms_message_title{ get{ return StringLoader.GetString("register_terms_message_title"); } }
  		
  		/// Room speakers
        public static string roomsetting_viewtitle{ get{ return StringLoader.GetString("roomsetting_viewtitle"); } }
  		
  		/// You need to be signed in to at least one service to explore music.
        public static string searchresults_noaccountdialog_body{ get{ return StringLoader.GetString("searchresults_noaccountdialog_body"); } }
  		
  		/// No Streaming Services
        public static string searchresults_noaccountdialog_header{ get{ return StringLoader.GetString("searchresults_noaccountdialog_header"); } }
  		
  		/// ALBUMS
        public static string search_category_albums{ get{ return StringLoader.GetString("search_category_albums"); } }
  		
  		/// ALL MUSIC
        public static string search_category_all{ get{ return StringLoader.GetString("search_category_all"); } }
  		
  		/// ARTISTS
        public static string search_category_artists{ get{ return StringLoader.GetString("search_category_artists"); } }
  		
  		/// PLAYLISTS
        public static string search_category_playlists{ get{ return StringLoader.GetString("search_category_playlists"); } }
  		
  		/// RADIO
        public static string search_category_radio{ get{ return StringLoader.GetString("search_category_radio"); } }
  		
  		/// SONGS
        public static string search_category_songs{ get{ return StringLoader.GetString("search_category_songs"); } }
  		
  		/// Filter results by:
        public static string search_filterresults{ get{ return StringLoader.GetString("search_filterresults"); } }
  		
  		/// ALBUMS
        public static string search_group_albums{ get{ return StringLoader.GetString("search_group_albums"); } }
  		
  		/// ARTISTS
        public static string search_group_artists{ get{ return StringLoader.GetString("search_group_artists"); } }
  		
  		/// PLAYLISTS
        public static string search_group_playlists{ get{ return StringLoader.GetString("search_group_playlists"); } }
  		
  		/// SONGS
        public static string search_group_songs{ get{ return StringLoader.GetString("search_group_songs"); } }
  		
  		/// Artist, song, album…
        public static string search_placeholder{ get{ return StringLoader.GetString("search_placeholder"); } }
  		
  		/// Recent searches
        public static string search_recent_searches{ get{ return StringLoader.GetString("search_recent_searches"); } }
  		
  		/// Verify mobile when signing in.
        public static string signin_phone_verification{ get{ return StringLoader.GetString("signin_phone_verification"); } }
  		
  		/// {0} ({1})
        public static string signup_phone_country_code_format{ get{ return StringLoader.GetString("signup_phone_country_code_format"); } }
  		
  		/// Select your country.
        public static string signup_phone_country_code_title{ get{ return StringLoader.GetString("signup_phone_country_code_title"); } }
  		
  		/// Phone Number.
        public static string signup_phone_phonenumber{ get{ return StringLoader.GetString("signup_phone_phonenumber"); } }
  		
  		/// What is your phone number?
        public static string signup_phone_title{ get{ return StringLoader.GetString("signup_phone_title"); } }
  		
  		/// Cancel.
        public static string signup_phone_verification_cancel_button{ get{ return StringLoader.GetString("signup_phone_verification_cancel_button"); } }
  		
  		/// Please check the mobile number you entered is correct:
        public static string signup_phone_verification_checknumber{ get{ return StringLoader.GetString("signup_phone_verification_checknumber"); } }
  		
  		/// Continue.
        public static string signup_phone_verification_continue_button{ get{ return StringLoader.GetString("signup_phone_verification_continue_button"); } }
  		
  		/// Please enter the 4-digit code that we sent to that number:
        public static string signup_phone_verification_entercode{ get{ return StringLoader.GetString("signup_phone_verification_entercode"); } }
  		
  		/// We've sent a confirmation code to your mobile device.
        public static string signup_phone_verification_popup{ get{ return StringLoader.GetString("signup_phone_verification_popup"); } }
  		
  		/// New code
        public static string signup_phone_verification_resendcode{ get{ return StringLoader.GetString("signup_phone_verification_resendcode"); } }
  		
  		/// AUDIO SOURCES
        public static string sources_header{ get{ return StringLoader.GetString("sources_header"); } }
  		
  		/// Deleting
        public static string speakergroup_deleting{ get{ return StringLoader.GetString("speakergroup_deleting"); } }
  		
  		/// STEREO BALANCE
        public static string speakergroup_settings_balance{ get{ return StringLoader.GetString("speakergroup_settings_balance"); } }
  		
  		/// LEFT
        public static string speakergroup_settings_balance_left{ get{ return StringLoader.GetString("speakergroup_settings_balance_left"); } }
  		
  		/// RIGHT
        public static string speakergroup_settings_balance_right{ get{ return StringLoader.GetString("speakergroup_settings_balance_right"); } }
  		
  		/// Are you sure you want to delete the {0} : {1}? This cannot be undone.
        public static string speakergroup_settings_deleteconfirm_body{ get{ return StringLoader.GetString("speakergroup_settings_deleteconfirm_body"); } }
  		
  		/// Delete Paired Speakers
        public static string speakergroup_settings_deleteconfirm_title{ get{ return StringLoader.GetString("speakergroup_settings_deleteconfirm_title"); } }
  		
  		/// Ungroup Stereo Pair
        public static string speakergroup_settings_deletegroup{ get{ return StringLoader.GetString("speakergroup_settings_deletegroup"); } }
  		
  		/// SPEAKER SETTINGS
        public static string speakergroup_settings_editgroup{ get{ return StringLoader.GetString("speakergroup_settings_editgroup"); } }
  		
  		/// ROOM SETTINGS
        public static string speakergroup_settings_groupsettingsheader{ get{ return StringLoader.GetString("speakergroup_settings_groupsettingsheader"); } }
  		
  		/// SPEAKERS
        public static string speakergroup_settings_speakersheading{ get{ return StringLoader.GetString("speakergroup_settings_speakersheading"); } }
  		
  		/// {0}: {1} : Speakers
        public static string speakergroup_settings_viewtitle{ get{ return StringLoader.GetString("speakergroup_settings_viewtitle"); } }
  		
  		/// This speaker has already been claimed by someone else.
		/// Please check the security code and try again. Raldalia 
		/// Speakers only allow one app to own them.
        public static string speakerregistration_alreadyowned_body{ get{ return StringLoader.GetString("speakerregistration_alreadyowned_body"); } }
  		
  		/// Add speakers to control your streaming music.
        public static string speakerregistration_empty_subtitle{ get{ return StringLoader.GetString("speakerregistration_empty_subtitle"); } }
  		
  		/// Meet your new(ish) speakers
        public static string speakerregistration_empty_title{ get{ return StringLoader.GetString("speakerregistration_empty_title"); } }
  		
  		/// Move them
        public static string speakerregistration_link1{ get{ return StringLoader.GetString("speakerregistration_link1"); } }
  		
  		/// DOWNLOAD SET-UP GUIDE
        public static string speakerregistration_link2{ get{ return StringLoader.GetString("speakerregistration_link2"); } }
  		
  		/// START
        public static string speakerregistration_registered_CTA{ get{ return StringLoader.GetString("speakerregistration_registered_CTA"); } }
  		
  		/// Speaker registered
        public static string speakerregistration_registered_title{ get{ return StringLoader.GetString("speakerregistration_registered_title"); } }
  		
  		/// Register your speaker to start
        public static string speakerregistration_unregistered_CTA{ get{ return StringLoader.GetString("speakerregistration_unregistered_CTA"); } }
  		
  		/// Speaker not registered
        public static string speakerregistration_unregistered_title{ get{ return StringLoader.GetString("speakerregistration_unregistered_title"); } }
  		
  		/// Speaker select
        public static string speakerselect_viewtitle{ get{ return StringLoader.GetString("speakerselect_viewtitle"); } }
  		
  		/// GROUP SPEAKERS
        public static string speakers_add_group{ get{ return StringLoader.GetString("speakers_add_group"); } }
  		
  		/// REGISTER A SPEAKER
        public static string speakers_add_speaker{ get{ return StringLoader.GetString("speakers_add_speaker"); } }
  		
  		/// Add core of BR speakers to control your streaming music.
        public static string speakers_empty_subtitle{ get{ return StringLoader.GetString("speakers_empty_subtitle"); } }
  		
  		/// No Speakers Found
        public static string speakers_empty_title{ get{ return StringLoader.GetString("speakers_empty_title"); } }
  		
  		/// ABOUT THIS SPEAKER
        public static string speaker_settings_about_item{ get{ return StringLoader.GetString("speaker_settings_about_item"); } }
  		
  		/// ABOUT
        public static string speaker_settings_about_section{ get{ return StringLoader.GetString("speaker_settings_about_section"); } }
  		
  		/// ADAPTIVE LOUDNESS
        public static string speaker_settings_adaptive_loudness{ get{ return StringLoader.GetString("speaker_settings_adaptive_loudness"); } }
  		
  		/// ADAPTIVE POSITION
        public static string speaker_settings_adaptive_position{ get{ return StringLoader.GetString("speaker_settings_adaptive_position"); } }
  		
  		/// AUTO POWER OFF
        public static string speaker_settings_auto_power_off{ get{ return StringLoader.GetString("speaker_settings_auto_power_off"); } }
  		
  		/// AUTO POWER OFF AFTER
        public static string speaker_settings_auto_power_off_time{ get{ return StringLoader.GetString("speaker_settings_auto_power_off_time"); } }
  		
  		/// SUB BOOST
        public static string speaker_settings_bass{ get{ return StringLoader.GetString("speaker_settings_bass"); } }
  		
  		/// BASS &amp; TREBLE
        public static string speaker_settings_basstreble{ get{ return StringLoader.GetString("speaker_settings_basstreble"); } }
  		
  		/// High
        public static string speaker_settings_brightness_high{ get{ return StringLoader.GetString("speaker_settings_brightness_high"); } }
  		
  		/// Highest
        public static string speaker_settings_brightness_highest{ get{ return StringLoader.GetString("speaker_settings_brightness_highest"); } }
  		
  		/// Low
        public static string speaker_settings_brightness_low{ get{ return StringLoader.GetString("speaker_settings_brightness_low"); } }
  		
  		/// Medium
        public static string speaker_settings_brightness_medium{ get{ return StringLoader.GetString("speaker_settings_brightness_medium"); } }
  		
  		/// Off
        public static string speaker_settings_brightness_off{ get{ return StringLoader.GetString("speaker_settings_brightness_off"); } }
  		
  		/// Finish Chat
        public static string speaker_settings_changewifi_chatfinished{ get{ return StringLoader.GetString("speaker_settings_changewifi_chatfinished"); } }
  		
  		/// Please wait while we connect to the live chat.
        public static string speaker_settings_changewifi_chatintro{ get{ return StringLoader.GetString("speaker_settings_changewifi_chatintro"); } }
  		
  		/// This will reset the Wi-Fi settings on your speakers and start a new setup half way through. It will not for example delete profiles, presets that the speaker is already configured with. You will need to re-run the speaker set-up and ungroup and regroup any speakers. We also recommend that you use a Wi-Fi analyzer app to select a network less used by neighbouring networks. Your device must be connected to Wi-Fi to run this procedure.
        public static string speaker_settings_changewifi_intro{ get{ return StringLoader.GetString("speaker_settings_changewifi_intro"); } }
  		
  		/// Re-scan for networks
        public static string speaker_settings_changewifi_rescan{ get{ return StringLoader.GetString("speaker_settings_changewifi_rescan"); } }
  		
  		/// The speaker you selected is no longer available.  Have you switched Wi-Fi Networks?
        public static string speaker_settings_devicelostdialog_body{ get{ return StringLoader.GetString("speaker_settings_devicelostdialog_body"); } }
  		
  		/// Device Not Found
        public static string speaker_settings_devicelostdialog_title{ get{ return StringLoader.GetString("speaker_settings_devicelostdialog_title"); } }
  		
  		/// EQUALIZER
        public static string speaker_settings_eq{ get{ return StringLoader.GetString("speaker_settings_eq"); } }
  		
  		/// MOVIE
        public static string speaker_settings_eq_movie{ get{ return StringLoader.GetString("speaker_settings_eq_movie"); } }
  		
  		/// Dialogue for every location.
        public static string speaker_settings_eq_movie_description{ get{ return StringLoader.GetString("speaker_settings_eq_movie_description"); } }
  		
  		/// MUSIC
        public static string speaker_settings_eq_music{ get{ return StringLoader.GetString("speaker_settings_eq_music"); } }
  		
  		/// Powerful, deep and controlled bass.
        public static string speaker_settings_eq_music_description{ get{ return StringLoader.GetString("speaker_settings_eq_music_description"); } }
  		
  		/// EQUALIZER
        public static string speaker_settings_eq_settings{ get{ return StringLoader.GetString("speaker_settings_eq_settings"); } }
  		
  		/// SPEECH
        public static string speaker_settings_eq_speech{ get{ return StringLoader.GetString("speaker_settings_eq_speech"); } }
  		
  		/// High intelligibility speech for classic recordings.
        public static string speaker_settings_eq_speech_description{ get{ return StringLoader.GetString("speaker_settings_eq_speech_description"); } }
  		
  		/// AUTO UPDATE
        public static string speaker_settings_firmware_autoupdate{ get{ return StringLoader.GetString("speaker_settings_firmware_autoupdate"); } }
  		
  		/// FIRMWARE
        public static string speaker_settings_firmware_section{ get{ return StringLoader.GetString("speaker_settings_firmware_section"); } }
  		
  		/// SYSTEM SOFTWARE VERSION
        public static string speaker_settings_firmware_version{ get{ return StringLoader.GetString("speaker_settings_firmware_version"); } }
  		
  		/// GENERAL
        public static string speaker_settings_general_section{ get{ return StringLoader.GetString("speaker_settings_general_section"); } }
  		
  		/// IP ADDRESS
        public static string speaker_settings_ip_address{ get{ return StringLoader.GetString("speaker_settings_ip_address"); } }
  		
  		/// LED BRIGHTNESS
        public static string speaker_settings_led_brightness{ get{ return StringLoader.GetString("speaker_settings_led_brightness"); } }
  		
  		/// Intelligent
        public static string speaker_settings_loudness_intelligent{ get{ return StringLoader.GetString("speaker_settings_loudness_intelligent"); } }
  		
  		/// Automatically adjusts low-frequency response to suit the environment.
        public static string speaker_settings_loudness_intelligent_description{ get{ return StringLoader.GetString("speaker_settings_loudness_intelligent_description"); } }
  		
  		/// Off
        public static string speaker_settings_loudness_off{ get{ return StringLoader.GetString("speaker_settings_loudness_off"); } }
  		
  		/// No adjustment for low-frequency response.
        public static string speaker_settings_loudness_off_description{ get{ return StringLoader.GetString("speaker_settings_loudness_off_description"); } }
  		
  		/// MODEL
        public static string speaker_settings_model{ get{ return StringLoader.GetString("speaker_settings_model"); } }
  		
  		/// NAME
        public static string speaker_settings_name{ get{ return StringLoader.GetString("speaker_settings_name"); } }
  		
  		/// NETWORK
        public static string speaker_settings_network_section{ get{ return StringLoader.GetString("speaker_settings_network_section"); } }
  		
  		/// PACKAGE NUMBER
        public static string speaker_settings_package_number{ get{ return StringLoader.GetString("speaker_settings_package_number"); } }
  		
  		/// Yes
        public static string speaker_settings_position_adaptive{ get{ return StringLoader.GetString("speaker_settings_position_adaptive"); } }
  		
  		/// Adjust the response - from 'corner' to 'free space'.
        public static string speaker_settings_position_adaptive_description{ get{ return StringLoader.GetString("speaker_settings_position_adaptive_description"); } }
  		
  		/// No
        public static string speaker_settings_position_neutral{ get{ return StringLoader.GetString("speaker_settings_position_neutral"); } }
  		
  		/// No adjustment for low-frequency response.
        public static string speaker_settings_position_neutral_description{ get{ return StringLoader.GetString("speaker_settings_position_neutral_description"); } }
  		
  		/// PREFERENCES
        public static string speaker_settings_preferences_section{ get{ return StringLoader.GetString("speaker_settings_preferences_section"); } }
  		
  		/// Your speaker has been renamed.
        public static string speaker_settings_renamedialog_body{ get{ return StringLoader.GetString("speaker_settings_renamedialog_body"); } }
  		
  		/// Rename
        public static string speaker_settings_renamedialog_title{ get{ return StringLoader.GetString("speaker_settings_renamedialog_title"); } }
  		
  		/// ROOM SETTINGS
        public static string speaker_settings_room_settings{ get{ return StringLoader.GetString("speaker_settings_room_settings"); } }
  		
  		/// SERIAL NUMBER
        public static string speaker_settings_serial_number{ get{ return StringLoader.GetString("speaker_settings_serial_number"); } }
  		
  		/// SOUND
        public static string speaker_settings_sound_settings_section{ get{ return StringLoader.GetString("speaker_settings_sound_settings_section"); } }
  		
  		/// TREBLE REDUCTION
        public static string speaker_settings_treble{ get{ return StringLoader.GetString("speaker_settings_treble"); } }
  		
  		/// UPDATE SOFTWARE
        public static string speaker_settings_updatefirmware_button{ get{ return StringLoader.GetString("speaker_settings_updatefirmware_button"); } }
  		
  		/// SPEAKER SETTINGS
        public static string speaker_settings_viewtitle{ get{ return StringLoader.GetString("speaker_settings_viewtitle"); } }
  		
  		/// Would you like to change the Wi-Fi network that your Raldalia speakers are connected to?
        public static string speaker_settings_wifi{ get{ return StringLoader.GetString("speaker_settings_wifi"); } }
  		
  		/// You can do this by going to your 'My Music' section and adding '{0}' to your preferred streaming service.
        public static string spotify_preset_popup_content1{ get{ return StringLoader.GetString("spotify_preset_popup_content1"); } }
  		
  		/// Now go to 'Presets' and add the new playlist to your {0} preset.
        public static string spotify_preset_popup_content2{ get{ return StringLoader.GetString("spotify_preset_popup_content2"); } }
  		
  		/// Now go to 'Presets' and add the new playlist to your {0} preset.
        public static string spotify_preset_popup_content_n{ get{ return StringLoader.GetString("spotify_preset_popup_content_n"); } }
  		
  		/// New playlist created and added to your Spotify account!
        public static string spotify_preset_popup_title{ get{ return StringLoader.GetString("spotify_preset_popup_title"); } }
  		
  		/// CHANNEL: LEFT
        public static string stereopair_channelheader_left{ get{ return StringLoader.GetString("stereopair_channelheader_left"); } }
  		
  		/// CHANNEL: RIGHT
        public static string stereopair_channelheader_right{ get{ return StringLoader.GetString("stereopair_channelheader_right"); } }
  		
  		/// C R E A T E
        public static string stereopair_createbutton{ get{ return StringLoader.GetString("stereopair_createbutton"); } }
  		
  		/// L E F T   S I D E
        public static string stereopair_defaultspeakername_left{ get{ return StringLoader.GetString("stereopair_defaultspeakername_left"); } }
  		
  		/// R I G H T   S I D E
        public static string stereopair_defaultspeakername_right{ get{ return StringLoader.GetString("stereopair_defaultspeakername_right"); } }
  		
  		/// Yes, I would like to be kept up to date with news and music updates. I understand that I can unsubscribe at any time.
        public static string support_footer_text{ get{ return StringLoader.GetString("support_footer_text"); } }
  		
  		/// TRY TIDAL PREMIUM FREE
        public static string tidal_freetrial_FTU{ get{ return StringLoader.GetString("tidal_freetrial_FTU"); } }
  		
  		/// 30 day free trial with a subscription to Tidal Premium
        public static string tidal_freetrial_search{ get{ return StringLoader.GetString("tidal_freetrial_search"); } }
  		
  		/// SIGN UP FOR A FREE TRIAL
        public static string tidal_freetrial_signup_cta{ get{ return StringLoader.GetString("tidal_freetrial_signup_cta"); } }
  		
  		/// Play {0}
        public static string tracklauncher_prompt_body{ get{ return StringLoader.GetString("tracklauncher_prompt_body"); } }
  		
  		/// PLAY FROM SOURCE
        public static string tracklauncher_prompt_header{ get{ return StringLoader.GetString("tracklauncher_prompt_header"); } }
  		
  		/// ACCOUNT SETTINGS
        public static string userprofile_account_header{ get{ return StringLoader.GetString("userprofile_account_header"); } }
  		
  		/// SIGN OUT
        public static string userprofile_account_signout{ get{ return StringLoader.GetString("userprofile_account_signout"); } }
  		
  		/// PERSONAL INFORMATION
        public static string userprofile_info_header{ get{ return StringLoader.GetString("userprofile_info_header"); } }
  		
  		/// Email
        public static string userprofile_info_mail{ get{ return StringLoader.GetString("userprofile_info_mail"); } }
  		
  		/// Name
        public static string userprofile_info_name{ get{ return StringLoader.GetString("userprofile_info_name"); } }
  		
  		/// MUSIC PROFILES
        public static string userprofile_musicprofile_header{ get{ return StringLoader.GetString("userprofile_musicprofile_header"); } }
  		
  		/// New Music Profile
        public static string userprofile_services_addnew{ get{ return StringLoader.GetString("userprofile_services_addnew"); } }
  		
  		/// Disconnect
        public static string userprofile_service_disconnect{ get{ return StringLoader.GetString("userprofile_service_disconnect"); } }
  		
  		/// There was an error while disconnecting from the {0} service.
        public static string userprofile_service_disconnectfailedprompt_body{ get{ return StringLoader.GetString("userprofile_service_disconnectfailedprompt_body"); } }
  		
  		/// By confirming, you will no longer be able to play music from all of the Music Profiles linked to the {0} account of {1}
        public static string userprofile_service_disconnectprompt_body{ get{ return StringLoader.GetString("userprofile_service_disconnectprompt_body"); } }
  		
  		/// Cancel
        public static string userprofile_service_disconnectprompt_cancelbtn{ get{ return StringLoader.GetString("userprofile_service_disconnectprompt_cancelbtn"); } }
  		
  		/// Continue
        public static string userprofile_service_disconnectprompt_okbtn{ get{ return StringLoader.GetString("userprofile_service_disconnectprompt_okbtn"); } }
  		
  		/// ARE YOU SURE?
        public static string userprofile_service_disconnectprompt_title{ get{ return StringLoader.GetString("userprofile_service_disconnectprompt_title"); } }
  		
  		/// Open {0}
        public static string userprofile_service_openapp{ get{ return StringLoader.GetString("userprofile_service_openapp"); } }
  		
  		/// STREAMING SERVICES ACCOUNTS
        public static string userprofile_streamingservices_header{ get{ return StringLoader.GetString("userprofile_streamingservices_header"); } }
  		
  		/// Profile
        public static string userprofile_title{ get{ return StringLoader.GetString("userprofile_title"); } }
  		
  		/// UPDATE MUSIC PROFILES
        public static string userprofile_updatemusicprofile{ get{ return StringLoader.GetString("userprofile_updatemusicprofile"); } }
  		
  		/// A verification text message has been resent to your registered mobile number.
        public static string verifymobile_coderesent_body{ get{ return StringLoader.GetString("verifymobile_coderesent_body"); } }
  		
  		/// Verification code resent.
        public static string verifymobile_coderesent_title{ get{ return StringLoader.GetString("verifymobile_coderesent_title"); } }
  		
  		/// Continue
        public static string verifymobile_done{ get{ return StringLoader.GetString("verifymobile_done"); } }
  		
  		/// The confirmation code you provided could not be verfied.
        public static string verifymobile_incorrectcode_body{ get{ return StringLoader.GetString("verifymobile_incorrectcode_body"); } }
  		
  		/// PHONE VERIFICATION
        public static string verifymobile_viewtitle{ get{ return StringLoader.GetString("verifymobile_viewtitle"); } }
    	
    
  
  		/// <summary>
        ///   Returns the translated string for the specified resource key.
        /// </summary>
        /// <param name="key">The key for which to retrieve the corresponding translated resource string.</param>
        /// <returns>The translated string for the specified key.</returns>
  
        public static string Get(string key)
        {
            return StringLoader.GetString(key);
  }
    
    }
}
