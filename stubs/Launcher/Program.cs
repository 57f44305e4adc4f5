// Stands in for the Android host: creates the game's activity and starts it (the game runs inside
// OnCreate until it exits), passes window focus on as OnResume/OnPause, destroys it at the end.
// The mouse is the touchscreen and Escape the back key (Stubs.Host).
var activity = new Aztec.GameActivity();
Stubs.Host.Install(activity);
activity.PerformCreate(null);
activity.PerformDestroy();
