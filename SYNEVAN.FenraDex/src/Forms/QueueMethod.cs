/*
 * Holds a method name string and a string-to-string dictionary as public fields on one
 * serializable type; a new instance starts with both fields null.
 */
using System;
using System.Collections.Generic;
using AcMgd = Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcGi = Autodesk.AutoCAD.GraphicsInterface;
using System.Windows.Forms;
using SYNEVAN.FenraDex;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Interop;
using SYNEVAN.FenraDex.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYNEVAN.FenraDex.Forms {
    [Serializable]
    public class QueueMethod {
        public string method;
        public Dictionary<string, string> ps;
        /// <summary>
        /// Both fields start null, so callers must assign ps before indexing or enumerating it.
        /// </summary>
        public QueueMethod() {
            this.method = null;
            ps = null;
        }
    }
}
