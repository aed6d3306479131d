// Stand-in for the device: does Android's part of starting the app and no more. It starts the
// replacement servers, launches the app through its launcher (which runs Setup and the app's
// start) and prints the screen shown.
using System;
using Android.App;
using MyMoviesCollectionMobile.Droid;
using Servers;

LocalServers.Start();
Application.Launch(typeof(Setup).Assembly);
Console.Write(Activity.Top.Describe());
