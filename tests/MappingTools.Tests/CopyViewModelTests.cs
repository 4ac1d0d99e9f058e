/*
 * Drives the copy dialog's view model from start to finish through the default messenger. The test
 * answers the dialog's requests for USB drives, a chosen database and a target folder, fails on
 * any alert, and records the close request. Two .zsdf files are put on the fake drive, and a .zmdf
 * with a picture folder is put elsewhere. After one .zsdf is picked and copied, the target must
 * hold the chosen files' pictures and the database view must list both copies. A fresh view model
 * must then start on the same folder.
 */
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.ViewModels;

namespace MappingTools.Tests;

public class CopyViewModelTests : IDisposable
{
    private readonly Sandbox _sandbox = new();

    public void Dispose()
    {
        // WeakReferenceMessenger.Default is process-wide, so the handlers registered against this
        // instance are removed here before they can answer another test's messages.
        WeakReferenceMessenger.Default.UnregisterAll(this);
        _sandbox.Dispose();
    }

    [Fact]
    public async Task SelectedDatabasesAreCopiedWithTheirPicturesAndOpenedAndTheFolderIsRemembered()
    {
        string usb = _sandbox.File("usb"), zdr = _sandbox.File("zdr"), target = _sandbox.File("local");
        Directory.CreateDirectory(Path.Combine(usb, "jobs", "ROAD_PICS"));
        Directory.CreateDirectory(Path.Combine(zdr, "RUN"));
        Directory.CreateDirectory(target);
        SampleData.CreateZsdf(Path.Combine(usb, "jobs", "road.zsdf"), "ZRM", 1, "Job A");
        SampleData.CreateZsdf(Path.Combine(usb, "other.zsdf"), "ZRS", 1, "Job B");
        File.WriteAllText(Path.Combine(usb, "jobs", "ROAD_PICS", "picture1.jpg"), "jpg");
        SampleData.CreateZmdf(Path.Combine(zdr, "run_L2.zmdf"), 30);
        File.WriteAllText(Path.Combine(zdr, "RUN", "position.jpg"), "jpg");

        bool closed = false;
        WeakReferenceMessenger.Default.Register<UsbDrivePathListMessage>(this, (_, m) => m.Reply([usb]));
        WeakReferenceMessenger.Default.Register<SelectDatabaseMessage>(this, (_, m) => m.Reply(Path.Combine(zdr, "run_L2.zmdf")));
        WeakReferenceMessenger.Default.Register<SelectFolderMessage>(this, (_, m) => m.Reply(target));
        WeakReferenceMessenger.Default.Register<CloseCopyWindowMessage>(this, (_, _) => closed = true);
        // Any alert means a step failed, so the alert's text becomes the test failure.
        WeakReferenceMessenger.Default.Register<AlertMessage>(this, (_, m) => Assert.Fail(m.Message));

        var copy = _sandbox.Get<CopyViewModel>();
        await copy.InitializeAsync(this);
        // other.zsdf sits at the drive's root and road.zsdf sits in a subfolder, so finding both
        // shows the drive is searched below its top level. Order makes the check independent of
        // search order.
        Assert.Equal(["other.zsdf", "road.zsdf"], copy.Databases.Select(d => d.FileName).Order());
        copy.Databases.Single(d => d.FileName == "road.zsdf").IsSelected = true;
        copy.SelectDatabase();
        copy.SelectFolder();
        await copy.Copy();

        Assert.True(closed);
        Assert.True(File.Exists(Path.Combine(target, "ROAD_PICS", "picture1.jpg")));
        Assert.True(File.Exists(Path.Combine(target, "RUN", "position.jpg")));
        // Only the selected .zsdf is copied; the unselected one stays behind.
        Assert.False(File.Exists(Path.Combine(target, "other.zsdf")));
        Assert.Equal([Path.Combine(target, "road.zsdf"), Path.Combine(target, "run_L2.zmdf")],
            _sandbox.Get<DataBaseViewModel>().OpenDatabases!.Select(d => d.FullFilename).Order());

        // A second instance reading TargetFolder back shows that the folder chosen above is kept
        // between dialogs.
        var again = _sandbox.Get<CopyViewModel>();
        await again.InitializeAsync(this);
        Assert.Equal(target, again.TargetFolder);
    }
}
