/*
 * Builds an untyped DataSet in code with ten named tables whose column lists are fixed in the
 * constructor, and exposes each table through a property. The table adapter classes that follow
 * are empty components that hold only a ClearBeforeFill flag and do no filling.
 */
using System.ComponentModel;
using System.Data;

namespace IxreZa
{
    /// <summary>
    /// The details of one find, one table per query of FillFund, each with the columns that its
    /// query selects.
    /// </summary>
    public class DataSetFund : DataSet
    {
        /// <summary>
        /// Every table and column is created here, once per instance. Columns added by name alone
        /// get the type string, and adding two tables with the same name would throw.
        /// </summary>
        public DataSetFund()
        {
            // DataSetName is set by hand to the class name.
            this.DataSetName = "DataSetFund";
            this.CollectionEvent = this.AddTable("CollectionEvent", "CollectionEventID", "LocalityDescription", "HabitatDescription", "VON", "BIS", "CollectorsEventNumber");
            this.CollectionEventLocalisation = this.AddTable("CollectionEventLocalisation", "CollectionEventID", "LocalisationSystemID", "Location1", "Location2", "LocationAccuracy");
            this.Collection = this.AddTable("Collection", "CollectionName", "CollectionSpecimenID", "IdentificationUnitID", "SpecimenPartID");
            this.IdentificationUnitAnalysis = this.AddTable("IdentificationUnitAnalysis", "CollectionSpecimenID", "IdentificationUnitID", "AnalysisID", "AnalysisNumber", "AnalysisResult", "Notes");
            // IdentificationUnitAnalysis1 has the same columns as IdentificationUnitAnalysis
            // except Notes, so the two tables can hold separate analysis queries.
            this.IdentificationUnitAnalysis1 = this.AddTable("IdentificationUnitAnalysis1", "CollectionSpecimenID", "IdentificationUnitID", "AnalysisID", "AnalysisNumber", "AnalysisResult");
            this.Identification = this.AddTable("Identification", "CollectionSpecimenID", "IdentificationUnitID", "IdentificationSequence", "TaxonomicName", "ResponsibleName");
            this.LastIdentification = this.AddTable("LastIdentification", "Taxon", "CollectionSpecimenID", "IdentificationUnitID", "IdentificationSequence", "Notes", "IdentificationNotes", "ResponsibleName", "LinkToBIB");
            this.CollectionSpecimen = this.AddTable("CollectionSpecimen", "ReferenceTitle", "ExternalDatasourceName", "CollectionSpecimenID", "CollectionEventID");
            this.CollectionAgent = this.AddTable("CollectionAgent", "CollectionSpecimenID", "CollectorsName", "CollectorsSequence");
            this.CollectionSpecimenReference = this.AddTable("CollectionSpecimenReference", "CollectionSpecimenID", "ReferenceID", "ReferenceTitle", "ReferenceURI");
        }

        /// <summary>
        /// The properties are assigned only in the constructor, so each always refers to the table
        /// added under its name.
        /// </summary>
        public DataTable CollectionEvent { get; private set; }
        public DataTable CollectionEventLocalisation { get; private set; }
        public DataTable Collection { get; private set; }
        public DataTable IdentificationUnitAnalysis { get; private set; }
        public DataTable IdentificationUnitAnalysis1 { get; private set; }
        public DataTable Identification { get; private set; }
        public DataTable LastIdentification { get; private set; }
        public DataTable CollectionSpecimen { get; private set; }
        public DataTable CollectionAgent { get; private set; }
        public DataTable CollectionSpecimenReference { get; private set; }

        /// <summary>
        /// Tables.Add(Name) creates and registers the table, and the columns follow in the given
        /// order, which is the order they show in a bound grid.
        /// </summary>
        private DataTable AddTable(string Name, params string[] Columns)
        {
            DataTable Table = this.Tables.Add(Name);
            foreach (string Column in Columns)
            {
                Table.Columns.Add(Column);
            }
            return Table;
        }
    }
}

namespace IxreZa.DataSetFundTableAdapters
{
    // The form fills DataSetFund through Connection.FillTable; the adapters keep only their
    // designer setting.
    public class CollectionEventTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    /// <summary>
    /// ClearBeforeFill is a plain auto-property, false until set, and nothing in these classes
    /// reads it.
    /// </summary>
    public class CollectionEventLocalisationTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    public class CollectionTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    public class IdentificationUnitAnalysisTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    public class IdentificationUnitAnalysis1TableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    public class IdentificationTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    public class LastIdentificationTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    public class CollectionSpecimenTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    public class CollectionAgentTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
    public class CollectionSpecimenReferenceTableAdapter : Component { public bool ClearBeforeFill { get; set; } }
}
