/*
 * Describes a saved project entry: file name and path, venue, last access time, size as text and
 * as bytes, image data and an example-project flag.
 */
using System;

namespace PredictionDTO.Interfaces
{
    public interface IProjects
    {
        string FileName { get; set; }
        string FilePath { get; set; }
        string VenueName { get; set; }
        DateTime AccessedDate { get; set; }
        string Size { get; set; }
        string ImageData { get; set; }
        long SizeInBytes { get; set; }
        bool IsExampleProject { get; set; }
    }
}
