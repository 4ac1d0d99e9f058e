/*
 * Stores one version string as its key, empty until set and limited to 40 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MappingTools.Domain;

public class DataBaseVersionInfo
{
    [Key]
    [Required]
    [MaxLength(40)]
    public string Version { get; set; }

    public DataBaseVersionInfo()
    {
        Version = String.Empty;
    }
}
