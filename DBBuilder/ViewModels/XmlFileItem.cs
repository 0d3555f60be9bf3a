/*
 * Wraps a full path for display; FileName is recomputed on each read, e.g. dir\tasks.xml gives
 * tasks.xml.
 */
using System.IO;
using System.Windows;

using JalbeTra;
using Prism.Commands;
using DBBuilder.Views;

namespace DBBuilder.ViewModels
{
    public class XmlFileItem
    {
        public string FullPath { get; set; }
        public string FileName { get { return Path.GetFileName(this.FullPath); } }
    }
}
