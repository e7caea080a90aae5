/*
 * Gives each workbook object a stable integer ID equal to its position in a list that only grows.
 * GetID returns the existing index or appends a new entry, and GetWorkbook maps an ID back to the
 * stored object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using ESharper.Base;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;

namespace ESharper
{
    class WorkbookIDMapper
    {
        private List<Object> workbooks;

        public WorkbookIDMapper()
        {
            workbooks = new List<Object>();
        }

        public int GetID(dynamic workbook)
        {
            // IndexOf compares with Equals, so a workbook gets its earlier ID only when that
            // comparison matches a stored entry.
            int id = workbooks.IndexOf((Object)workbook);
            if (id >= 0)
            {
                return id;
            }
            workbooks.Add(workbook);
            // For example, with two workbooks already stored, a new one gets ID 2.
            return workbooks.Count - 1;
        }

        public Object GetWorkbook(int id)
        {
            // IDs at or past the end of the list return null instead of throwing.
            if (id >= workbooks.Count)
            {
                return null;
            }
            return workbooks[id];
        }
    }
}
