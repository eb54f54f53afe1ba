/*
 * These tests drive the app through text commands sent to Handset.Do and compare the printed
 * output. They check how page requests for media resources become Android permission dialogs, and
 * how upload requests become an image picker whose result is handed back to the page.
 */
using OBRINOR;
using Xunit;

public class ChromeClientTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so Boot runs before every test method.
    /// </summary>
    public ChromeClientTests() => Handset.Boot(typeof(MainPage).Assembly);

    [Fact]
    public void CameraAskedFor_IsGrantedOnceAllowed_AndThenWithoutADialog()
    {
        // Two resources are asked for, but the dialog lists only the camera permission.
        Assert.Equal("dialog: allow android.permission.CAMERA?\n", Handset.Do("ask VIDEO_CAPTURE AUDIO_CAPTURE"));
        Assert.Equal("page granted: android.webkit.resource.VIDEO_CAPTURE android.webkit.resource.AUDIO_CAPTURE\n", Handset.Do("allow"));

        // Once the camera is allowed, asking again is granted at once, with no dialog line.
        Assert.Equal("page granted: android.webkit.resource.VIDEO_CAPTURE\n", Handset.Do("ask VIDEO_CAPTURE"));
    }

    [Fact]
    public void PhotoCaptureDenied_DeniesThePage()
    {
        // A photo capture needs both the camera and the storage permission, so both appear in one
        // dialog.
        Assert.Equal("dialog: allow android.permission.CAMERA, android.permission.WRITE_EXTERNAL_STORAGE?\n", Handset.Do("ask PHOTO_CAPTURE"));
        Assert.Equal("page denied: android.webkit.resource.PHOTO_CAPTURE\n", Handset.Do("deny"));
        // The deny answered the dialog, so no dialog is left for a later allow.
        Assert.Equal("no permission dialog\n", Handset.Do("allow"));
    }

    [Fact]
    public void ImageUpload_HandsThePickedImageToThePage_AndNullOnCancel()
    {
        Assert.Equal("picker: انتخاب عکس (image/*)\n", Handset.Do("upload"));
        Assert.Equal("page received: content://media/picked/cat.png\n", Handset.Do("pick cat.png"));

        Handset.Do("upload");
        // On cancel the page is still answered, with null.
        Assert.Equal("page received: null\n", Handset.Do("cancel"));
    }

    [Fact]
    public void MultipleUpload_HandsEveryPickedImageToThePage()
    {
        // With "multiple", the picker line gains "several", and every picked file is returned in
        // the order it was picked.
        Assert.Equal("picker: انتخاب عکس (image/*, several)\n", Handset.Do("upload multiple"));
        Assert.Equal("page received: content://media/picked/a.png content://media/picked/b.png\n", Handset.Do("pick a.png b.png"));
    }
}
