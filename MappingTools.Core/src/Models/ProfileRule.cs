/*
 * One value band of a Profile, with its order, bounds, color and first/last flags. Every setter
 * raises change notification. Once SetParent links a profile, each setter also asks it to recheck
 * HasChanges. LowerValue additionally has the profile clamp the value between neighbouring rules
 * and recompute all UpperValues. GetStyleName and GetAbgrColor derive a style key and a
 * byte-reordered color string from the rule.
 */
using System;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

public class ProfileRule : ObservableObject
{
    /// <summary>
    /// Null until SetParent, so setters during construction or JSON loading skip clamping and
    /// change checks.
    /// </summary>
    private Profile _parent;
    private int _order;
    private int _lowerValue;
    private int _upperValue;
    private string _backgroundColor;
    private bool _isMin;
    private bool _isMax;
    
    public ProfileRule()
    {
        Order = 0;
        LowerValue = 0;
        UpperValue = 0;
        // The "#00" prefix marks a fully transparent color, which Profile.GetBackgroundColor and
        // GetAbgrColor replace with white or black.
        BackgroundColor = "#00FFFFFF";
        IsMin = false;
        IsMax = false;
    }

    [JsonPropertyName("order")]
    public int Order
    {
        get => _order;
        set
        {
            if (value == _order) return;
            _order = value;
            OnPropertyChanged(nameof(Order));
            _parent?.CheckHasChanges();
        }
    }

    [JsonPropertyName("lowerValue")]
    public int LowerValue
    {
        get => _lowerValue;
        set
        {
            if (value == _lowerValue) return;
            // The direction of the change picks the limit. With lowers 0, 10 and 20, raising rule
            // 1 to 25 is clamped to 19, and lowering it to 0 becomes 1.
            if (_parent != null)
            {
                if (value < _lowerValue)
                    value = _parent.CheckLowerLimit(value, Order);
                else
                    value = _parent.CheckUpperLimit(value, Order);
            }

            _lowerValue = value;
            OnPropertyChanged(nameof(LowerValue));
            // Recomputes every UpperValue so the previous rule's band ends at the new LowerValue.
            _parent?.SetRanges();
            _parent?.CheckHasChanges();
        }
    }

    [JsonPropertyName("upperValue")]
    public int UpperValue
    {
        get => _upperValue;
        set
        {
            if (value == _upperValue) return;
            _upperValue = value;
            OnPropertyChanged(nameof(UpperValue));
            _parent?.CheckHasChanges();
        }
    }

    [JsonPropertyName("backgroundColor")]
    public string BackgroundColor
    {
        get => _backgroundColor;
        set
        {
            if (value == _backgroundColor) return;
            _backgroundColor = value;
            OnPropertyChanged(nameof(BackgroundColor));
            _parent?.CheckHasChanges();
        }
    }

    [JsonPropertyName("isMin")]
    public bool IsMin
    {
        get => _isMin;
        set
        {
            if (value == _isMin) return;
            _isMin = value;
            OnPropertyChanged(nameof(IsMin));
            _parent?.CheckHasChanges();
        }
    }

    [JsonPropertyName("isMax")]
    public bool IsMax
    {
        get => _isMax;
        set
        {
            if (value == _isMax) return;
            _isMax = value;
            OnPropertyChanged(nameof(IsMax));
            _parent?.CheckHasChanges();
        }
    }

    public void SetParent(Profile parent)
    {
        _parent = parent;
    }

    public string GetStyleName()
    {
        // Needs a parent. Spaces and hyphens become underscores: name "Soil - A" with band 10 to
        // 20 gives "Soil___A_10_20".
        var name = _parent.Name.Replace(" ", "_").Replace("-", "_");
        return $"{name}_{LowerValue}_{UpperValue}";
    }

    public string GetAbgrColor(bool isDarkMode)
    {
        if (string.IsNullOrEmpty(BackgroundColor))
        {
            return "#FFFFFFFF";
        }
        
        var color = BackgroundColor;
        // A six-digit color gets an opaque FF alpha: "#FF8000" becomes "#FFFF8000".
        if (color.Length < 9)
        {
            color = color.Replace("#", "");
            color = color.Insert(0, "#FF");
        }

        // Runs after padding, so "#00FF00" (now "#FF00FF00") is kept and only a real zero alpha is
        // replaced.
        if (color.StartsWith("#00")) color = isDarkMode ? "#FF000000" : "#FFFFFFFF";
        var alpha = color[1..3];
        var red = color[3..5];
        var green = color[5..7];
        var blue = color[7..9];
        // Reorders ARGB to ABGR: "#FFFF8000" gives "#FF0080FF".
        return $"#{alpha}{blue}{green}{red}";
    }
}
