/*
 * Data holder for a direct SPL request: its trigger, plus optional arrays, undo/redo action name,
 * affected array ids and a panel flag.
 */
using PredictionDTO.Ucf;
using Utilities;

namespace PredictionAPIHandler.Handlers
{
  public class DirectSplRequest
  {
    public DirectSPLTrigger DirectSPLTrigger { get; set; }
    public NewAceArraysDto? NewAceArraysDto { get; set; }
    public string? UndoRedoActionName { get; set; }
    public List<string>? SplArrayIds { get; set; }
    public bool IsPanelSetting { get; set; }
  }
}
