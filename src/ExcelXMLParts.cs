/*
 * Stores and reads back one string of XML per namespace in a workbook's custom XML parts. Save
 * replaces instead of editing: it finds the current part through LoadXMLPart, deletes it and adds
 * the new XML.
 */
using System.Collections.Generic;
using System.Linq;

namespace ESharper
{
    /// <summary>
    /// These routines either add or read strings of XML from a hidden Excel Part embedded in an Excel document
    /// If no part exists on a save, one is created
    /// </summary>
    class ExcelXMLParts
    {
        public static void Save(dynamic workbook, string xmlString, string xmlns)
        {
            dynamic part = LoadXMLPart(workbook, xmlns);

            // Only the first part found for the namespace is removed, and any later parts with the
            // same namespace stay in the workbook.
            if (part != null) part.Delete();
            // The namespace is not passed here, so xmlString must declare xmlns on its root
            // element for Load to find it again.
            workbook.CustomXMLParts.Add(xmlString);
        }

        /// <summary>
        /// Loads an XML part from the workbook.
        /// If the part does not exist, null is returned.
        /// </summary>
        public static string Load(dynamic workbook, string xmlns)
        {
            dynamic part = LoadXMLPart(workbook, xmlns);

            return part == null ? null : part.XML;
        }


        /// <summary>
        /// This routine tries to retrieve the first part with the required namespace,
        /// returning null if none exists
        /// </summary>
        private static dynamic LoadXMLPart(dynamic workbook, string xmlns)
        {
            System.Collections.IEnumerator collection = workbook.CustomXMLParts.SelectByNamespace(xmlns).GetEnumerator();

            collection.Reset();
            // An empty selection gives null, which Save takes as nothing to delete and Load passes
            // on to its caller.
            if (!collection.MoveNext()) return null;

            return collection.Current;
        }

    }
}
