namespace PredictionDTO.AcousticsDTO;

/// <summary>
/// Defines the auto splay marker model
/// </summary>
public class AutoSplayMarkerModel
{
    /// <summary>
    /// Gets or sets a start R point
    /// </summary>
    public float StartPointR { get; set; }

    /// <summary>
    /// Gets or sets an end r point
    /// </summary>
    public float EndPointR { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the auto splay can be executed
    /// </summary>
    public bool CanExecute { get; set; }

    /// <summary>
    /// Gets or sets the end z point
    /// </summary>
    public float EndPointZ { get; set; }

    /// <summary>
    /// Gets or sets a start Z point
    /// </summary>
    public float StartPointZ { get; set; }
}
