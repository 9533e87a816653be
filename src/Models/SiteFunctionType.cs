/*
 * One site function: its name, active flag and its icon given three ways, as file name, Base64
 * text and actual path.
 */
using System;

namespace TorveNex.App.Models
{
    public class SiteFunctionType
    {
        public int ID { get; set; }
        public Guid Guid { get; set; }
        public string FunctionName { get; set; }
        public string FunctionIconFileName { get; set; }
        public string FunctionIconBase64 { get; set; }
        public string FunctionIconActualPath { get; set; }
        public bool Active { get; set; }
    }
}
