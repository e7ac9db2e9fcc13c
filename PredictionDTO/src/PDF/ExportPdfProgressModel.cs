/*
 * Progress message for PDF export that adds step counters and a percentage to the event type,
 * status and message kept by FEResponseDTO.
 */
using Newtonsoft.Json;
using PredictionDTO.FEResponse;

namespace PredictionDTO.PDF;

public class ExportPdfProgressModel:FEResponseDTO
{
    /// <summary>
    /// The caller supplies all four values, and nothing here derives ProgressPercentage from
    /// CurrentStep and TotalSteps, so step 3 of 4 shows 75 only if 75 is passed.
    /// </summary>
    public ExportPdfProgressModel(int currentStep, int totalSteps,string stepDescription,int progressPercentage,string eventType,string status,string message="") :base(eventType,status,message)
    {
        CurrentStep=currentStep;
        TotalSteps=totalSteps;
        StepDescription=stepDescription;
        ProgressPercentage=progressPercentage;
    }
    [JsonProperty("currentStep")]
    public int CurrentStep { get; set; }
    [JsonProperty("totalSteps")]
    public int TotalSteps { get; set; }
    [JsonProperty("stepDescription")]
    public string StepDescription { get; set; }
    [JsonProperty("progressPercentage")]
    public int ProgressPercentage { get; set; }
}
