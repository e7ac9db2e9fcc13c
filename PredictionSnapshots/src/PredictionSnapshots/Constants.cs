/*
 * Shared constants for the snapshot project, referred to by name instead of literals.
 */
namespace PredictionSnapshots;

public static class Constants
{
    public const string STR_EMPTY = "";
}
