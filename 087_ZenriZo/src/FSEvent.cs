using System;
using System.Text;
using System.IO;
using log4net;

namespace ZenriZo {
	public class FSEvent {
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "DateTime defaults to 0" )]

		public DateTime
			dtEvent = new DateTime();

		public string
			csEngine,
			csMachine,
			csPath;

		public long
			dwAction;

		public bool? bFolderType = null;
		// dwAction as a directory-change notification reports it
		public enum FileStatus {
			FILE_CREATED = 1,
			FILE_DELETED = 2,
			FILE_REPLACED = 3,
			FILE_OLD_NAME_FOR_RENAME = 4,
			FILE_NEW_NAME_FOR_RENAME = 5
		}

		public void ParseUNCPath( string szFullPath, string szEngine ) {
			if( !szFullPath.StartsWith( @"\\" ) ) {
				this.csPath = szFullPath;

				if( string.IsNullOrEmpty( szEngine ) )
					this.csMachine = Environment.MachineName;
				else
					this.csMachine = szEngine;
				return;
			}

			string szRemainder = szFullPath.Substring( 2 ); //Chop off the leading 2 slashes.
			int pos = szRemainder.IndexOf( '\\' );
			if( pos < 0 ) {
				this.csPath = szFullPath;
				if( string.IsNullOrEmpty( szEngine ) )
					this.csMachine = Environment.MachineName;
				else
					this.csMachine = szEngine;
				return;
			}

			this.csMachine = szRemainder.Substring( 0, pos );
			this.csPath = szRemainder.Substring( pos + 1 );

			//if Path has an ADS seperator, switch back...
			pos = csPath.IndexOf( '$' );
			if( pos > 0 ) {
				var sb = new StringBuilder( this.csPath );
				sb.Remove( pos, 1 );
				sb.Insert( pos, ':' );
				this.csPath = sb.ToString();
			} else {
				this.csPath = szFullPath;
			}
		}

		public static bool IsContainingFolder( string szFolder, string szFilePath ) {
			szFolder = szFolder.TrimEnd( new char[] { '\\' } );
			return string.Compare( System.IO.Path.GetDirectoryName( szFilePath ), szFolder, true ) == 0;
		}

		//test of any overlaps
		public static bool IsEventTimeMatch(DateTime dtEvent, DateTime dtCompareTo, int deltaSeconds=60) {
			if( dtEvent < dtCompareTo.Subtract( TimeSpan.FromSeconds( deltaSeconds ) ) ) // i.e. event is at least 60s prior to our 'end time'
				return false;
			if( dtEvent >= dtCompareTo.Add( TimeSpan.FromSeconds( deltaSeconds ) ) ) // i.e. event is at least 60s past our 'end time'
				return false;
			return true;
		}
	} //~class
} //~ns
