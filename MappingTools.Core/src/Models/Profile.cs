/*
 * Holds a named set of ProfileRule value bands and keeps them consistent. Each rule's LowerValue
 * starts its band, and SetRanges sets every UpperValue to the next rule's LowerValue, giving
 * half-open ranges that GetRule searches. Rules reach back into the profile through SetParent, so
 * a LowerValue edit is clamped by CheckLowerLimit or CheckUpperLimit and then re-runs SetRanges
 * and CheckHasChanges. HasChanges comes from comparing against the _original snapshot, which only
 * Clone creates. The color and style helpers look up a value's rule and derive colors or a style
 * name from it.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

public class Profile : ObservableObject
{
    private string _name;
    private DateTimeOffset _created;
    private DateTimeOffset _lastUpdate;
    private bool _hasChanges;
    /// <summary>
    /// Baseline for CheckHasChanges. While it is null, every check reports changes.
    /// </summary>
    private Profile _original;
    
    public Profile()
    {
        Name = string.Empty;
        Rules = [];
        Created = DateTimeOffset.Now;
        LastUpdate = DateTimeOffset.Now;
        // Setting Name above already ran CheckHasChanges, which set HasChanges true because
        // _original is null, so it is cleared here.
        HasChanges = false;
        _original = null;
    }

    [JsonPropertyName("id")] public Guid Id { get; set; }

    [JsonPropertyName("name")]
    public string Name
    {
        get => _name;
        set
        {
            if (value == _name) return;

            _name = value;
            OnPropertyChanged(nameof(Name));
            CheckHasChanges();
        }
    }

    [JsonPropertyName("rules")] public ObservableCollection<ProfileRule> Rules { get; set; }

    [JsonPropertyName("created")]
    public DateTimeOffset Created
    {
        get => _created;
        set
        {
            if (value.Equals(_created)) return;
            _created = value;
            OnPropertyChanged(nameof(Created));
        }
    }

    [JsonPropertyName("lastUpdate")]
    public DateTimeOffset LastUpdate
    {
        get => _lastUpdate;
        set
        {
            if (value.Equals(_lastUpdate)) return;
            _lastUpdate = value;
            OnPropertyChanged(nameof(LastUpdate));
        }
    }

    [JsonIgnore]
    public bool HasChanges
    {
        get => _hasChanges;
        set
        {
            if (value == _hasChanges) return;
            _hasChanges = value;
            OnPropertyChanged(nameof(HasChanges));
        }
    }

    /// <summary>
    /// Chains the bands by Order. Lower values 0, 10 and 20 give ranges [0,10), [10,20) and
    /// [20,int.MaxValue).
    /// </summary>
    public void SetRanges()
    {
        foreach (var rule in Rules)
        {
            // A rule with no successor by Order is last and gets int.MaxValue as its upper bound.
            var next = Rules.FirstOrDefault(x => x.Order == rule.Order + 1);
            rule.UpperValue = next?.LowerValue ?? int.MaxValue;
        }
    }

    /// <summary>
    /// Lowering a rule's start: the first rule is clamped at 0; others stay above the previous
    /// rule's LowerValue, else are set one above it.
    /// </summary>
    public int CheckLowerLimit(int value, int order)
    {
        var previous = Rules.FirstOrDefault(x => x.Order == order - 1);
        if (order == 0 || previous == null)
        {
            if (value >= 0) return value;
            return 0;
        }

        // Example: previous LowerValue 10 and requested 5 gives 11, while requested 12 stays 12.
        if (value > previous.LowerValue) return value;
        return previous.LowerValue + 1;
    }

    /// <summary>
    /// Raising a rule's start: it must stay below the next rule's LowerValue, else it is set one
    /// below it; the last rule has no ceiling.
    /// </summary>
    public int CheckUpperLimit(int value, int order)
    {
        var next = Rules.FirstOrDefault(x => x.Order == order + 1);
        if (next == null)
        {
            return value;
        }

        // Example: next LowerValue 20 and requested 25 gives 19, while requested 15 stays 15.
        if (value < next.LowerValue) return value;
        return next.LowerValue - 1;
    }

    public void Remove(int order)
    {
        // The rule with Order 0 is never removed, so at least that rule stays once it exists.
        if (order == 0) return;

        var item = Rules.FirstOrDefault(x => x.Order == order);
        Rules.Remove(item);

        // Renumbers the remaining rules 0..n-1 in their old order. Orders 0, 1 and 2 with 1
        // removed become 0 and 1.
        var count = 0;
        foreach (var rule in Rules.OrderBy(c => c.Order))
        {
            rule.Order = count;
            count++;
        }

        // IsMin marks the first rule by Order, and IsMax the rule with no successor.
        count = 0;
        foreach (var rule in Rules.OrderBy(c => c.Order))
        {
            rule.IsMin = count == 0;
            var next = Rules.FirstOrDefault(x => x.Order == rule.Order + 1);
            rule.IsMax = next == null;

            count++;
        }

        // Recomputes ranges, so the rule before a removed one now extends up to the removed rule's
        // successor.
        SetRanges();
        CheckHasChanges();
    }

    public void AddRule(Profile profile)
    {
        // LowerValue is set before SetParent, so the setter's clamping does not run. The new rule
        // starts one above the last rule in the collection, so lowers 0 and 10 give 11.
        var item = new ProfileRule
        {
            Order = Rules.Count,
            LowerValue = Rules.Count == 0 ? 0 : Rules.Last().LowerValue + 1,
            UpperValue = int.MaxValue,
            BackgroundColor = GetRandomColor()
        };
        // The new rule is linked to the profile passed in, which its setters then call back.
        item.SetParent(profile);
        Rules.Add(item);

        // Only the new last rule becomes IsMax; the previous last rule loses the flag.
        foreach (var rule in Rules.OrderBy(c => c.Order))
        {
            rule.IsMin = rule.Order == 0;
            var next = Rules.FirstOrDefault(x => x.Order == rule.Order + 1);
            rule.IsMax = next == null;
        }

        SetRanges();
        CheckHasChanges();
    }

    /// <summary>
    /// Stops at the first difference. Name, rule count, and each rule's LowerValue and
    /// BackgroundColor, matched by Order, are compared; UpperValue, IsMin and IsMax are not.
    /// </summary>
    internal void CheckHasChanges()
    {
        if (_original == null)
        {
            HasChanges = true;
            return;
        }

        if (Name != _original.Name)
        {
            HasChanges = true;
            return;
        }

        if (Rules.Count != _original.Rules.Count)
        {
            HasChanges = true;
            return;
        }

        foreach (var rule in Rules)
        {
            var originalRule = _original.Rules.FirstOrDefault(x => x.Order == rule.Order);
            if (originalRule == null)
            {
                HasChanges = true;
                return;
            }

            if (rule.LowerValue != originalRule.LowerValue)
            {
                HasChanges = true;
                return;
            }

            if (rule.BackgroundColor != originalRule.BackgroundColor)
            {
                HasChanges = true;
                return;
            }
        }

        HasChanges = false;
    }

    public ProfileRule GetRule(double? value)
    {
        // Bands are half-open: with [0,10) and [10,20), the value 10 falls in the second. A value
        // below the first band matches nothing.
        if (value == null) return null;
        return Rules.FirstOrDefault(x => value >= x.LowerValue && value < x.UpperValue);
    }

    public string GetBackgroundColor(double? value, bool darkMode)
    {
        var rule = GetRule(value);
        if (rule == null)
        {
            if (!darkMode) return "#FFFFFF";
            return "#000000";
        }

        // A fully transparent rule color counts as no color, giving the same white or black
        // fallback as a missing rule.
        var bgColorAlpha = ColorTranslator.FromHtml(rule.BackgroundColor).A;
        if (bgColorAlpha == 0)
        {
            if (!darkMode) return "#FFFFFF";
            return "#000000";
        }

        return rule.BackgroundColor;
    }

    public string GetForegroundColor(double? value, bool darkMode)
    {
        var rule = GetRule(value);
        if (rule == null)
        {
            if (!darkMode) return "#000000";
            return "#FFFFFF";
        }

        var bgColor = ColorTranslator.FromHtml(rule.BackgroundColor);
        // Alpha as a fraction from 0 (transparent) to 1 (opaque).
        var bgColorAlpha = bgColor.A / 255.0;
        // The 0.299/0.587/0.114 weights give perceived brightness from 0 to 255. Transparency adds
        // brightness in light mode and subtracts it in dark mode.
        double luminance = 0;

        if (!darkMode)
            luminance = bgColor.R * 0.299 + bgColor.G * 0.587 + bgColor.B * 0.114 + (1 - bgColorAlpha) * 255;
        else
            luminance = bgColor.R * 0.299 + bgColor.G * 0.587 + bgColor.B * 0.114 - (1 - bgColorAlpha) * 255;

        // Above 186 the text is black, otherwise white. Opaque #FFFF00 gives about 225.9, so
        // black. Opaque #0000FF gives about 29.1, so white.
        if (!(luminance > 186)) return "#ffffff";
        return "#000000";
    }

    public string GetStyle(double? value)
    {
        // GetRule yields null for a null value, and null <= 0 is false, so a null value takes the
        // IsMax fallback.
        var rule = GetRule(value);
        // A value in no band falls back as ProfileService.GetColorForValue* does: the first IsMin
        // rule for 0 or below, else the first IsMax rule.
        rule ??= value <= 0
                ? Rules.FirstOrDefault(x => x.IsMin)
                : Rules.FirstOrDefault(x => x.IsMax);
        return rule.GetStyleName();
    }

    public Profile Clone()
    {
        // The Name set in this initializer triggers CheckHasChanges on the clone, so HasChanges is
        // reset below.
        var clone = new Profile
        {
            Id = Id,
            Name = Name,
            Created = Created,
            LastUpdate = LastUpdate
        };

        // Rule copies get their properties before SetParent, so no clamping or change checks run
        // during copying.
        foreach (var r in Rules)
        {
            var rule = new ProfileRule
            {
                Order = r.Order,
                LowerValue = r.LowerValue,
                UpperValue = r.UpperValue,
                BackgroundColor = r.BackgroundColor,
                IsMin = r.IsMin,
                IsMax = r.IsMax
            };
            rule.SetParent(clone);
            clone.Rules.Add(rule);
        }

        clone.HasChanges = false;

        // A profile created more than 10 seconds before this clone gets a second copy as its
        // change baseline.
        if ((DateTimeOffset.UtcNow - clone.Created).TotalSeconds > 10)
        {
            clone._original = new Profile
            {
                Id = Id,
                Name = Name,
                Created = Created,
                LastUpdate = LastUpdate
            };
            foreach (var r in Rules)
            {
                var rule = new ProfileRule
                {
                    Order = r.Order,
                    LowerValue = r.LowerValue,
                    UpperValue = r.UpperValue,
                    BackgroundColor = r.BackgroundColor,
                    IsMin = r.IsMin,
                    IsMax = r.IsMax
                };
                rule.SetParent(clone._original);
                clone._original.Rules.Add(rule);
            }
        }
        else
        {
            // A recently created profile gets no baseline, so it stays marked as changed and every
            // later CheckHasChanges keeps it true.
            clone.HasChanges = true;
        }

        return clone;
    }

    private string GetRandomColor()
    {
        var r = new Random();
        // Next(0x1000000) yields 0 to 0xFFFFFF as six uppercase hex digits, e.g. 0xFF8000 gives
        // "#FF8000". No alpha is included.
        return $"#{r.Next(0x1000000):X6}";
    }
}
