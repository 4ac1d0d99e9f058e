/*
 * Keeps a list of pictures for one measurement set and moves a single selection forward and back
 * through it by picture number. SetPictures loads the list and selects the first entry. The next
 * and previous commands look up the neighbouring number. The selection-changed hook then marks the
 * new picture and recomputes both navigation flags, which assumes numbers run from 1 to the
 * picture count.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MappingTools.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace MappingTools.ViewModels;

public partial class PicturesViewModel : BaseViewModel
{
    [ObservableProperty]
    private Guid _measurementSetId;

    [ObservableProperty]
    private ObservableCollection<PictureInfo> _pictures;

    [ObservableProperty]
    private PictureInfo _selectedPicture;

    [ObservableProperty]
    private int _picturesTotalCount;

    [ObservableProperty]
    private bool _hasNextPicture;

    [ObservableProperty]
    private bool _hasPreviousPicture;

    public PicturesViewModel()
    {
        Pictures = [];
        SelectedPicture = null;
        PicturesTotalCount = 0;

        HasNextPicture = false;
        HasPreviousPicture = false;

        MeasurementSetId = Guid.Empty;
    }

    [RelayCommand]
    public void ShowNextPicture()
    {
        if (SelectedPicture == null || !Pictures.Any())
            return;

        // The old picture is unmarked first, because the lookup below overwrites the only
        // reference to it.
        SelectedPicture.IsSelected = false;
        // Matches by Number, not by position: with 3 selected, the picture numbered 4 is chosen.
        // If no picture has that number, the selection becomes null and later calls return early.
        SelectedPicture = Pictures.FirstOrDefault(c => c.Number == SelectedPicture.Number + 1);
        if (SelectedPicture != null)
        {
            SelectedPicture.IsSelected = true;
            HasPreviousPicture = SelectedPicture.Number > 1;
            HasNextPicture = SelectedPicture.Number < PicturesTotalCount;
        }
    }

    [RelayCommand]
    public void ShowPreviousPicture()
    {
        if (SelectedPicture == null || !Pictures.Any())
            return;

        SelectedPicture.IsSelected = false;
        SelectedPicture = Pictures.FirstOrDefault(c => c.Number == SelectedPicture.Number - 1);
        if (SelectedPicture != null)
        {
            SelectedPicture.IsSelected = true;
            HasPreviousPicture = SelectedPicture.Number > 1;
            HasNextPicture = SelectedPicture.Number < PicturesTotalCount;
        }
    }

    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);

        await Task.Delay(1);
    }

    public void SetPictures(List<PictureInfo> picturesList)
    {
        // Builds a new collection from the list's items, so later changes to picturesList do not
        // show here.
        Pictures = new ObservableCollection<PictureInfo>(picturesList);

        SelectedPicture = Pictures.FirstOrDefault();

        if (SelectedPicture != null) 
            SelectedPicture.IsSelected = true;
        PicturesTotalCount = Pictures.Count;
        HasPreviousPicture = false;
        // With one picture this is false; with three, the first is selected and this is true.
        HasNextPicture = Pictures.Count > 1;
    }

    partial void OnSelectedPictureChanged(PictureInfo value)
    {
        if (SelectedPicture != null)
        {
            SelectedPicture.IsSelected = true;
            HasPreviousPicture = SelectedPicture.Number > 1;
            HasNextPicture = SelectedPicture.Number < PicturesTotalCount;
        }
    }
}
