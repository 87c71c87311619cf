/*
 * Connects the game to platform services: Unity Analytics events, ads, store pages and Google Play
 * Games achievements and leaderboards. InitGameServices activates Play Games and sets platform,
 * DelayedGoogleSignIn starts sign-in once, and GSAuthenticate records the result in
 * game_services_active. Every reporting method checks that flag and skips when it is false, and
 * the achievement and score reports also skip in the editor. ShowAd resets two fields,
 * watching_complete and watching_skipped, and its callbacks set them later.
 */
using System.Collections.Generic;
using UnityEngine;

using EasyMobile;

using GooglePlayGames;


namespace Ralvelia{
    public partial class RGame{
        public static float ARC_SEGMENT = Mathf.PI / 16.0f;
        public static float FRAMETIME_IDEAL = 1.0f / 60.0f;
        public static float FRAMETIME_MINIMUM = 4.0f * FRAMETIME_IDEAL;
        /// <summary>
        /// Derived values: the minimum is 4/60, about 66.7 ms, and too slow is 1/45 s, about 22.2
        /// ms.
        /// </summary>
        public static float FRAMETIME_TOO_SLOW = FRAMETIME_IDEAL * 4.0f / 3.0f;
        public static float FRAMETIME_RATIO = 1.0f;
        /// <summary>
        /// Computed once when the type loads, so it stays 1/60 unless reassigned after
        /// FRAMETIME_RATIO changes.
        /// </summary>
        public static float FRAMETIME_ACTUAL = FRAMETIME_RATIO * FRAMETIME_IDEAL;
        public static Vector2 SCREEN_CENTER = Vector2.zero;
        public static string DIR_SEP = "/";
        public static float UI_TOUCH_BUFFER = 10.0f;
        public static float UI_SELECT_BUFFER = 10.0f;
        public enum GamePlatform{NONE = 0, IOS, GOOGLE, AMAZON, NUM_GAME_PLATFORMS};

        /// <summary>
        /// The collection initializer calls Add, so equal ids throw ArgumentException and a null id
        /// throws ArgumentNullException.
        /// </summary>
        public void AnalyticsEvent2(string id, string data1_id, object data1, string data2_id, object data2){
            Dictionary<string, object> data = new Dictionary<string, object>{
                {data1_id, data1}, {data2_id, data2}
            };
            UnityEngine.Analytics.Analytics.CustomEvent(id, data);
        }

        public void AnalyticsEvent0(string id){
            UnityEngine.Analytics.Analytics.CustomEvent(id, new Dictionary<string, object>());
        }

        public void AnalyticsEvent1(string id, string data1_id, object data1){
            Dictionary<string, object> data = new Dictionary<string, object>{
                {data1_id, data1}
            };
            UnityEngine.Analytics.Analytics.CustomEvent(id, data);
        }

        public void ShowAd(bool rewarded){
            // Both flags are cleared first so a later check sees only this ad's outcome; the first
            // callback sets complete, the second sets skipped.
            watching_complete = false;
            watching_skipped = false;
            Advertising.ShowAd(rewarded, () => watching_complete = true, () => watching_skipped = true);
        }
        public bool AreAdsReady(){return Advertising.IsAdReady();}

        public void OpenDeveloperList(){
            string uri = string.Empty;
            // NONE and AMAZON take the default branch and open the studio site.
            switch(platform){
            case GamePlatform.IOS:
                uri = "itms-apps://itunes.apple.com/us/developer/example-studio/id000000000";
                break;
            case GamePlatform.GOOGLE:
                uri = "http://play.google.com/store/apps/developer?id=ExampleStudio";
                break;
            default:
                uri = "http://studio.example/";
                break;
            }
            if(uri != string.Empty) Application.OpenURL(uri);
        }
        public void OpenNewsletter(){
            Application.OpenURL("http://studio.example/newsletter/");
        }
        public void RateTheGame(){
            // Only iOS and Google do anything: iOS opens the store page, Google asks for an in-app
            // rating, and other platforms ignore the call.
            switch(platform){
            case GamePlatform.IOS:
                Application.OpenURL("itms-apps://itunes.apple.com/us/app/slydris-2/id1286964358");
                break;
            case GamePlatform.GOOGLE:
                EasyMobile.StoreReview.RequestRating();
                break;
            }
        }

        public void InitPlatform(){
            // The platform is always set to Google here.
            platform = GamePlatform.GOOGLE;
        }
        public bool GameServicesActive(){
            return game_services_active;
        }
        public void InitGameServices(){
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            // The platform is set only after Play Games has been activated.
            InitPlatform();
        }
        public void DelayedGoogleSignIn(){
            // sign_in_tried is set before the request, so a failed sign-in is not retried by later
            // calls.
            if(!sign_in_tried){
                sign_in_tried = true;
                Social.localUser.Authenticate(GSAuthenticate);
            }
        }
        public void GSAuthenticate(bool success){
            if(success){
                Debug.Log("GS Authenticated, checking achievements");
                game_services_active = true;
            }
            else{
                game_services_active = false;
                Debug.Log("Failed to authenticate GS");
            }
        }
        public void ForcePreviousAchievements(){
            // Reports are skipped in the editor and before sign-in, and achieve_complete and
            // google_ach need at least 10 entries.
            if(GameServicesActive() && ! Application.isEditor){
                for(int i=0; i<10; i++){
                    // Each unlocked achievement among the first ten is reported again at 100
                    // percent.
                    if(achievements.achieve_complete[i]){
                        string gpgs_id = google_ach[i];
                        Social.ReportProgress(gpgs_id, 100.0f, null);
                    }
                }
            }
        }
        public void SendGSLeaderboards(){
            if(GameServicesActive() && ! Application.isEditor){
                    // The normal best score is always sent when reporting runs; the speed score
                    // goes only if it is above zero.
                    string id = google_lb[0];
                    Social.ReportScore(best_score_normal, id, null);
                if(best_score_speed > 0){
                    id = google_lb[1];
                    Social.ReportScore(best_score_speed, id, null);
                }
            }
        }
        public void SendGSAchievement(int id){
            if(GameServicesActive() && ! Application.isEditor){
                // The id indexes google_ach to get the Play Games achievement id.
                string gpgs_id = google_ach[id];
                Social.ReportProgress(gpgs_id, 100.0f, null);
            }
        }
        public void ShowGSLeaderboard(){
            // Unlike the reporting methods, this one also runs in the editor.
            if(GameServicesActive()){
                Social.ShowLeaderboardUI();
            }
        }
    }
}
