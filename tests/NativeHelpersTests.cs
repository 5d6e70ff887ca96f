using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The native helpers, called as the game calls them: what they ask the device and what comes back.
public class NativeHelpersTests : EngineTest
{
    [Fact]
    public void NativeHelpersAskTheDeviceAndTakeItsAnswers()
    {
        // Audio route: the device's callback reaches the listener once per change of route.
        var routes = new List<string>();
        AudioRouteListener.Instance.m_OnAudioRouteChanged += route => routes.Add(route);
        Assert.Equal("Unknown", AudioRouteListener.Instance.CurrentAudioRoute);
        var listener = GameObject.Find("AudioRouteListener");
        listener.SendMessage("AudioRouteChangedCallback", AudioRouteListener.HEADPHONES_ROUTE);
        listener.SendMessage("AudioRouteChangedCallback", AudioRouteListener.HEADPHONES_ROUTE);
        listener.SendMessage("AudioRouteChangedCallback", AudioRouteListener.SPEAKER_ROUTE);
        Assert.Equal(new[] { "Headphones", "Speaker" }, routes);

        // Save image: the picture goes as a PNG into the gallery's sharing folder, the device scans it and answers.
        string gallery = Path.Combine(DataPath, "DCIM");
        AndroidJavaObject.Answers["com.Sharing.SharingManager.GetPhotoGalleryPath"] = gallery;
        var results = new List<NativeImageManager.eImageSaveResult>();
        NativeImageManager.Instance.ImageSaveResultCallback = result => results.Add(result);
        Assert.Contains("com.Sharing.SharingManager.SetUnityObjectName(NativeImageManager)", AndroidJavaObject.Calls);
        NativeImageManager.Instance.SaveImageToLibrary(new Texture2D(4, 3), "Photo");
        string saved = Directory.GetFiles(gallery + "/Sharing/").Single();
        Assert.StartsWith("Photo", Path.GetFileName(saved));
        Assert.EndsWith(".png", saved);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(saved).Take(4));
        Assert.Contains("com.Sharing.SharingManager.ScanImage(" + saved + ")", AndroidJavaObject.Calls);
        var imageManager = GameObject.Find("NativeImageManager");
        imageManager.SendMessage("SaveResult", "SUCCESS");
        imageManager.SendMessage("SaveResult", "NOT_A_RESULT");
        Assert.Equal(new[] { NativeImageManager.eImageSaveResult.SUCCESS, NativeImageManager.eImageSaveResult.FAILURE }, results);

        // Email: the sharing manager is asked to send it, attachment and all.
        EmailManager.SendEmail("a@b.c", "Subject", "Body", true, saved, "Photo.png", "image/png", false);
        Assert.Contains("com.Sharing.SharingManager.SendEmail(a@b.c, Subject, Body, True, " + saved + ", Photo.png, image/png, False)", AndroidJavaObject.Calls);

        // Microphone: built without the microphone, it records nothing and says why.
        Assert.Null(LandanoMicrophone.Start(LandanoMicrophone.devices[0], false, 5, 44100));
        Assert.False(LandanoMicrophone.IsRecording(null));
        Assert.Contains("Missing REQUIRES_MICROPHONE define for LandanoMicrophone", Debug.Errors);

        // Native app: the listener object is registered for the device's callbacks; the camera is not yet authorized.
        NativeApp.SetListener(listener.transform);
        Assert.Contains("com.NativeUtilities.LandanoUnityInterface.RegisterCallback(AudioRouteListener)", AndroidJavaObject.Calls);
        Assert.Equal(NativeApp.AuthorizationStatus.NotDetermined, NativeApp.GetCameraAuthorizationStatus());
    }
}
