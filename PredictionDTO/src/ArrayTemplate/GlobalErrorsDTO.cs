/*
 * Groups error details under one id and a header; the constructor sets only the id, so ErrorHeader
 * and ErrorDetails stay null until assigned.
 */
using System.Collections.Generic;

namespace PredictionDTO.ArrayTemplate
{
    public class GlobalErrorsDTO
    {
        public string ErrorId { get; set; }
        public string ErrorHeader { get; set; }
        public List<ErrorDetails> ErrorDetails { get; set; }

        public GlobalErrorsDTO(string errorId) {
            ErrorId = errorId;
        }
    }
}
