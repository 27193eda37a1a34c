/*
 * Describes the dots placed on a map, each with a position, type and display fields, tied to the
 * map through MOTHER_UUID and indexed on it.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMapDotTable : Common.PrepareSqlTables
    {
    	public PrepareMapDotTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MAP_DOT")
    	{
    	}
    	
    	/// <summary>
    	/// Returns "MapDotTable".
    	/// </summary>
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MapDotTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// TYPE, X and Y are required; X and Y are floats. DEVICE and LINK_TO are plain text,
    		// not foreign keys, so they can name things that do not exist. Deleting the map
    		// deletes its dots.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MAP_DOT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DEVICE] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[X] [float] NOT NULL,
	[Y] [float] NOT NULL,
	[ICON] [nvarchar](256) NULL,
	[CUSTOM_TEXT] [nvarchar](256) NULL,
	[DISPLAY] [int] NULL,
	[COLOR] [nvarchar](32) NULL,
	[LINK_TO] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_MAPDOT_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MAP] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_4BDDB2A4-6432-4C2D-9444-309BDB775865] ON [VALNEVO_AAM_MAP_DOT] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
