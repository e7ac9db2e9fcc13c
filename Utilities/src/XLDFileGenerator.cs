/*
 * Writes an XLD loudspeaker file: a fixed header block with an export stamp in local time, then
 * each LoudspeakerXLDData block in list order.
 */
namespace Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public class XLDFileGenerator
{
    public string FilePath { get; set; }
    public List<LoudspeakerXLDData> LoudspeakerXLDData { get; set; } = new List<LoudspeakerXLDData>();

    public XLDFileGenerator(List<LoudspeakerXLDData> xldData, string filePath)
    {
        // Replaces the initializer's empty list; a null argument makes the foreach in
        // CreateXLDFile throw NullReferenceException.
        this.LoudspeakerXLDData = xldData;
        this.FilePath = filePath;
    }

    public void CreateXLDFile()
    {
        var header = new[]
        {
            "; EASE Focus 3 - AFMG -",
            ";",
            "; Exported on " + DateTime.Now.ToString("dd.MM.yyyy HH:mm"),
            ";",
            ";=============================",
            "\"FileType\",\"Loudspeakers\"",
            "\"Format\",4.1",
            "\"LengthUnit\",\"m\"",
            ";",
        };

        using StreamWriter sw = new StreamWriter(this.FilePath);

        // Opening a StreamWriter on a path creates the file or overwrites an existing one, and the
        // using declaration flushes and closes it when the method returns, including after an
        // exception.
        foreach (var line in header)
            sw.WriteLine(line);

        foreach (var data in this.LoudspeakerXLDData)
        {
            var dataToAdd = data.GetLSXLDData();
            foreach (var line in dataToAdd)
                sw.WriteLine(line);
        }
    }
}
