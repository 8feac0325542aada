/*
 * Holds the settings for one report column: a name, a field, a grid value and an integer status.
 * The status defaults to 0 unless the four-argument constructor supplies it. Lowercase-named
 * properties read and write each private field directly.
 */
using System;

namespace Kingdee.EC.Report
{
    class ColSet
    {
        private int Colstatus;
        private String ColName;
        private String ColField;
        private String ColGrid;

        public ColSet(String ColName, String ColField, String ColGrid)
        {
            this.ColName = ColName;
            this.ColField = ColField;
            this.ColGrid = ColGrid;
            Colstatus = 0;
        }
        /// <summary>
        /// Chains to the three-argument constructor first, which sets status to 0, and then
        /// overwrites it with the given value.
        /// </summary>
        public ColSet(String ColName, String ColField, String ColGrid, int Colstatus)
            : this(ColName, ColField, ColGrid)
        {
            this.Colstatus = Colstatus;
        }
        public String colName
        {
            get { return ColName; }
            set { ColName = value; }
        }
        public String colField
        {
            get { return ColField; }
            set { ColField = value; }
        }
        public int colstatus
        {
            get { return Colstatus; }
            set { Colstatus = value; }
        }
        public String colGrid
        {
            get { return ColGrid; }
            set { ColGrid = value; }
        }
    }
}
