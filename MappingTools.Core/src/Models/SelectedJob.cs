/*
 * Plain job description passed in the job messages. Ids default to Guid.Empty and all strings to
 * empty, so no property starts null.
 */
using System;

namespace MappingTools.Core.Models;

public class SelectedJob
{
    
    public SelectedJob()
    {
        JobId = Guid.Empty;
        TempId = Guid.Empty;
        InfoId = string.Empty;
        Name = string.Empty;
        Path = string.Empty;
        Filename = string.Empty;
        DeviceType = string.Empty;
        TempPath = string.Empty;
    }

    public Guid JobId { get; set; }

    public Guid TempId { get; set; }

    public string InfoId { get; set; }
    
    public string DeviceType { get; set; }

    public string Name { get; set; }

    public string Path { get; set; }

    public string TempPath { get; set; }

    public string Filename { get; set; }
}
