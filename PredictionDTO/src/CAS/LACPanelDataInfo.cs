/*
 * Payload of a panel request: a command, a target IdInfo, an optional exec command, key/value
 * args, a format and an untyped value. The [Required] attributes take effect only when something
 * runs DataAnnotations validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PredictionDTO.CAS
{
    [Serializable]
    public sealed class LACPanelDataInfo
    {
        [Required] public string command { get; set; }
        [Required] public IdInfo idInfo { get; set; }

        public string execCommand { get; set; }

        public Args[] args { get; set; }

        public string format { get; set; }

        public object value { get; set; }
    }

    public class IdInfo
    {
        /// <summary>
        /// Parameterless constructor for deserializers; it skips slash normalization, so Path is
        /// stored exactly as given.
        /// </summary>
        public IdInfo() { }

        /// <summary>
        /// Path gets a leading slash when it lacks one, so "gain/level" becomes "/gain/level" and
        /// "/gain" stays as it is; a null path throws here.
        /// </summary>
        public IdInfo(string id, string path)
        {
            Id = id;
            Path = path;

            if (!Path.StartsWith("/"))
            {
                Path = "/" + Path;
            }
        }

        [Required] public string Id { get; set; }

        [Required] public string Path { get; set; }
    }

    public class Args
    {
        [Required] public string key { get; set; }

        [Required] public string value { get; set; }
    }

}
