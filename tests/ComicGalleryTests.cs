/*
 * Walks the comic photo screen and the character gallery through Host commands. The first test
 * covers the camera feed on the comic background, a key press that freezes it into a photo,
 * sticker buttons for scale, rotation, flip, order and deletion, then saving, sharing and closing.
 * A second test flips NativeGallery's static permission, and a third steps the gallery between its
 * first and last characters.
 */
using System;
using System.IO;
using System.Linq;
using Comic;
using Gallery;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComicGalleryTests
{
    [Fact]
    public void ComicPhotoStickersSaveShareAndClose()
    {
        var host = new Host();
        host.Run("frames 1", "click ComicBack", "frames 1");
        var cam = (WebCamTexture) Host.GameObject("ComicBg").GetComponent<Renderer>().material.mainTexture;
        Assert.Equal("Back Camera", cam.deviceName);
        Assert.True(cam.isPlaying);
        host.Run("key space", "frames 1", "release space");
        Assert.True(!cam.isPlaying && Host.Active("ComicPhotoOverlay") && Host.Active("StickerPanel"));

        host.Run("click AddStar", "click ScaleUp");
        var star = Host.GameObject("Star(Clone)").transform;
        Assert.Equal(1.1f, star.localScale.x, 3);
        host.Run(Enumerable.Repeat("click ScaleDown", 12).ToArray());
        // Twelve presses down from 1.1 end at 0.15, the smallest scale the buttons reach.
        Assert.Equal(0.15f, star.localScale.x, 3);
        host.Run("click Apply", "click AddHeart", "frames 1");
        var heart = Host.GameObject("Heart(Clone)");
        var depth = heart.transform.position.z;
        // The drag takes the heart to the world point under screen (100, 100) with its depth kept.
        // Tapping the star puts it above the heart and gives it the pointer child.
        host.Run("drag Heart(Clone) 100 100", "tap Star(Clone)");
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(100, 100)).x, heart.transform.position.x, 3);
        Assert.Equal(depth, heart.transform.position.z, 3);
        Assert.True(star.GetComponent<SpriteRenderer>().sortingOrder > heart.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal("StickerPointer(Clone)", star.GetChild(0).name);
        host.Run("click RotateCW", "click Flip");
        // One clockwise step gives 345 degrees about z, and the flip negates the x scale, 0.15 to
        // -0.15.
        Assert.Equal(345f, star.eulerAngles.z, 2);
        Assert.Equal(-0.15f, star.localScale.x, 3);
        host.Run("click Delete", "frames 1");
        Assert.Null(Host.GameObject("Star(Clone)"));

        var output = host.Run("click ComicSave", "frames 1", "click ComicShare", "frames 1");
        // The save goes under Gallery in the data folder, in any subfolder; Single fails unless
        // exactly one .png exists there.
        var saved = Directory.GetFiles(Path.Combine(host.DataPath, "Gallery"), "*.png", SearchOption.AllDirectories).Single();
        Assert.Equal(new byte[] {137, 80, 78, 71}, File.ReadAllBytes(saved).Take(4));
        Assert.Contains("Share: files=" + Path.Combine(host.DataPath, "cache", "shared img.png") + " text=Look at my comic!", output);
        host.Run("click ComicClose", "frames 1");
        Assert.Null(Host.GameObject("Heart(Clone)"));
        Assert.True(Host.Active("MainScreen") && !Host.Active("ComicUi"));
    }

    [Fact]
    public void DeniedGalleryPermissionShowsTheErrorScreen()
    {
        var host = new Host();
        NativeGallery.permission = NativeGallery.Permission.Denied;
        try
        {
            Assert.Contains("ErrorText: The gallery is not allowed", host.Run("frames 1", "click ComicFront", "show"));
        }
        finally
        {
            // The permission is static, so it is put back to Granted even when the assertion
            // fails.
            NativeGallery.permission = NativeGallery.Permission.Granted;
        }
    }

    [Fact]
    public void GalleryMovesWithinItsEndsAndRejectsAWrongIndex()
    {
        var host = new Host();
        host.Run("frames 1", "click GalleryButton", "frames 1");
        var gallery = host.Find<GalleryManager>("Gallery");
        Assert.False(gallery.prevButton.interactable);
        Assert.Contains("GalleryName: Duck", host.Run("click GalleryNext", "frames 1", "show"));
        Assert.True(gallery.prevButton.interactable && gallery.nextButton.interactable);
        Assert.Equal("DuckPortrait(Clone)", Host.GameObject("GalleryPortrait").transform.GetChild(0).name);
        Assert.Contains("GalleryName: Octopus", host.Run("click GalleryGoOctopus", "click GalleryNext", "show"));
        // Next is disabled on Octopus, the last character, and an index of 6 throws.
        Assert.False(gallery.nextButton.interactable);
        Assert.Throws<InvalidOperationException>(() => gallery.setCharIndex(6));
    }
}
