/*
 * Holds an updater's settings (OEM type, repair flag, package version) and carries out its install
 * steps on registry, shortcuts, scheduled tasks, directories and files. Assigning OemType also
 * pushes matching static flags into ArchiveReader, and DetermineMachineType reads the registry
 * machine type through the current OemType. The public constructor reads the registry OEM before
 * forcing the default, so DoSetOemInRegistry records whether a write-back is needed. Most Apply
 * and Move methods catch and log their own exceptions instead of passing them on, but DeleteFiles
 * lets them through. Both events call each handler separately and unsubscribe any handler that
 * throws.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UpdateCommon;
using UpdateCommon.Data;
using UpdateCommon.Enumerations;
using UpdateCommon.Utilities;
using Quilting.Common;
using Quilting.Common.Enumerations;
using Quilting.Common.Logging;
using Quilting.Common.Logging.ParameterizedLog;
using Quilting.Common.QRegistry;

namespace Updater.Model {
	public class UpdaterModel : INotifyPropertyChanged {

		private static readonly ParameterFactory s_parameterFactoryTraceTaskData = new ParameterFactory("taskData", 3);
		private static readonly ParameterFactory s_parameterFactoryTraceQuicklinkData = new ParameterFactory("shortcutData", 3);
		private static readonly ParameterFactory s_parameterFactoryTraceQuilterLockDirectory = new ParameterFactory("quilterLockDirPath", 1);
		private static readonly ParameterFactory s_parameterFactoryTraceQuilterLockDirectory2 = new ParameterFactory("quilterLockDirPath, quilterLockDirPathOld", 2);

		/// <summary>
		/// Each static slot is passed by ref to every Logger call of its matching method, so one
		/// slot is shared by all instances.
		/// </summary>
		private static LoggerMethod s_LoggerMethod0;
		private static LoggerMethod s_loggerMethod1;
		private static LoggerMethod s_loggerMethod2;
		private static LoggerMethod s_loggerMethod3;
		private static LoggerMethod s_loggerMethod4;
		private static LoggerMethod s_loggerMethod6;


		#region InherentModelHandling

		/// <summary>
		/// Skips the registry default and the entry-assembly version lookup, leaving _oemType
		/// Undefined and Version null until the caller assigns them.
		/// </summary>
		protected UpdaterModel( object dummy ) {
		}

		public UpdaterModel() {
			// Read before the default is assigned so the comparison below sees the stored value.
			// With ValteLor already stored, DoSetOemInRegistry stays false.
			OemTypes oldOemType = RegistryUtilities.OemType;
			try {
				// NOTE: Default OEM is ValteLor:
				OemType = OemTypes.ValteLor;
				if( oldOemType != OemType ) {
					DoSetOemInRegistry = true;
				}
			} catch( Exception e ) {
				Logger.Error( ref s_LoggerMethod0, "OemType", e );
			}
			try {
				// If the entry-assembly lookup or the file-name parse throws, the error is logged
				// and Version stays null.
				Version = PackageVersion.ConstructByFileName( Assembly.GetEntryAssembly().Location );
			} catch( Exception e ) {
				Logger.Error( ref s_LoggerMethod0, "OemType", e );
			}
		}
		#endregion

		#region Properties
		public OemTypes OemType {
			get { return _oemType; }
			set {
				// The four ArchiveReader flags are reset on every assignment, even when the value
				// is unchanged or Undefined; Undefined clears all four. Alribex maps to isSMP.
				UpdateCommon.ArchiveReader.isVelraTo=( OemTypes.VelraTo==value );
				UpdateCommon.ArchiveReader.isPeltetor=( OemTypes.Peltetor==value );
				UpdateCommon.ArchiveReader.isSMP=( OemTypes.Alribex==value );
				UpdateCommon.ArchiveReader.isValteLor=( OemTypes.ValteLor==value );
				// Undefined is never stored, so after assigning Undefined the old value remains
				// while all four ArchiveReader flags read false.
				if( _oemType != value && value != OemTypes.Undefined ) {
					_oemType = value;
					doPropertyChanged( "OemType" );
					// A second notification lets bindings on IsOemValteLor refresh together with
					// OemType.
					doPropertyChanged( "IsOemValteLor" );
				}
			}
		}

		public bool DoSetOemInRegistry {
			get { return _doSetOemInRegistry; }
			set { _doSetOemInRegistry = value; }
		}

		public bool IsRepair {
			get { return _isRepair; }
			set { _isRepair = value; }
		}

		public PackageVersion Version {
			get { return _packageVersion; }
			private set { _packageVersion = value; }
		}

		#endregion

		#region Events
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Model Access Methods
		/// <summary>
		/// Constructs a test model.
		/// </summary>
		public static UpdaterModel ConstructTestModel() {
			UpdaterModel result=new UpdaterModel( null );
			OemTypes oldOemType=RegistryUtilities.OemType;
			result.OemType=OemTypes.ValteLor;
			if( oldOemType != result.OemType ) {
				result.DoSetOemInRegistry=true;
			}
			// A fixed version replaces the entry-assembly lookup; the private setter is reachable
			// because this is the same class.
			result.Version=new PackageVersion( 12, 8, 12 );
			return result;
		}

		public event ErrorEventHandler ErrorEvent;

		private void doReportError( Exception exception ) {
			if( ErrorEvent != null ) {
				ErrorEventArgs args=new ErrorEventArgs( exception );
				// Loops over a snapshot of the invocation list, so unsubscribing a throwing
				// handler does not disturb the loop and later handlers still run.
				foreach( ErrorEventHandler handler in ErrorEvent.GetInvocationList() ) {
					try {
						handler( this, args );
					} catch {
						// Remove invalid delegates:
						ErrorEvent-=handler;
					}
				}
			}
		}

		internal void ApplyOemType( OemTypes oemType ) {
			OemUtilities.SetOemType( oemType );
		}

		internal void ApplyMachineType( MachineTypes quilterType ) {
			RegistryUtilities.MachineType=quilterType;
		}

		internal void ApplySimulationRegistry( bool value ) {
			RegistryUtilities.IsSimulationRegistry=value;
		}
		internal void PinQuickLink( string shortcutName, PinStates quickLinkState ) {
			try {
				// Creates a new Shell.Application COM object on every call and stores it in
				// _shell, replacing any earlier one.
				Type shellType=Type.GetTypeFromProgID( "Shell.Application" );
				_shell=Activator.CreateInstance( shellType );
				// This changes the process-wide current directory, and it stays changed after the
				// method returns.
				Directory.SetCurrentDirectory( CommonConstants.TaskbarPath );
				Logger.LogParameters( LogLevels.Emphasized, s_parameterFactoryTraceTaskData,
					ref s_loggerMethod1, "processSetQuickLink", () => { return new object[]{ shortcutName, quickLinkState };
				} );
				QuickLinkUtilities.ChangeTaskbarPinOfShortcut( shortcutName, quickLinkState, _shell );
			} catch( Exception e ) {
				Logger.Error( ref s_loggerMethod1, "processSetQuickLink", e );
			}
		}


		internal void ApplyShortcut( ShortcutData quickLink ) {
			try {
				Logger.LogParameters( LogLevels.Emphasized,
					s_parameterFactoryTraceQuicklinkData,
					ref s_loggerMethod2,
					"processChangeQuickLink",
					() => new object[]{ quickLink }
				);
				ShortcutUtilities.ChangeShortcut( quickLink );
			} catch( Exception e ) {
				Logger.Error( ref s_loggerMethod2, "processChangeQuickLink", e );
			}
		}

		internal void ApplyTask( TaskData task ) {
			try {
				Logger.LogParameters( LogLevels.Emphasized,
					s_parameterFactoryTraceQuilterLockDirectory,
					ref s_loggerMethod3,
					"processChangeTask",
					() => new object[]{ task }
				);
				TaskUtilities.ChangeTask( task );
			} catch( Exception e ) {
				Logger.Error( ref s_loggerMethod3, "processChangeTask", e );
			}
		}

		internal void MoveDirectory( string sourcePath, string targetPath ) {
			try {
				// An existing target means nothing is moved; the case is only logged, and a
				// failing Move is logged rather than thrown.
				if( Directory.Exists( targetPath ) ) {
					Logger.LogParameters( LogLevels.Emphasized,
						ParameterFactory.Two, ref s_loggerMethod4,
						"processMovePath", () => new object[]{ "Target path already exist.", targetPath }
					);
				} else {
					Logger.LogParameters( LogLevels.Emphasized,
						s_parameterFactoryTraceQuilterLockDirectory2, ref s_loggerMethod4,
						"processMovePath", () => new object[]{ targetPath, sourcePath }
					);
					Directory.Move( sourcePath, targetPath );
				}
			} catch( Exception e ) {
				Logger.Error( ref s_loggerMethod4, "processMovePath", e );
			}
		}

		/// <summary>
		/// Under ValteLor, Peltetor and VelraTo, the registry machine type is kept if listed and
		/// replaced by a fallback otherwise. Alribex is fixed without reading the registry. When an
		/// exception occurs, including the one for Undefined, it is logged and Undefined is
		/// returned.
		/// </summary>
		internal MachineTypes DetermineMachineType() {
			MachineTypes machineType = MachineTypes.Undefined;
			try {
				switch( OemType ) {
				case OemTypes.ValteLor:
					machineType=RegistryUtilities.MachineType;
					switch( machineType ) {
					case MachineTypes.NihonNewDomestic:  // 0x00000001
					case MachineTypes.InternationalNew:  // 0x00000002
					case MachineTypes.NihonNewInternational:  // 0x00000003
					case MachineTypes.NihonPhase2Domestic:  // 0x00000016
					case MachineTypes.NihonPhase2International:  // 0x00000017
					case MachineTypes.NihonPhase3Domestic:  // 0x00000021
					case MachineTypes.NihonPhase3International:  // 0x00000024
					case MachineTypes.InternationalPhase3:  // 0x00000025
					case MachineTypes.DevelopmentMachine3:  // 0x0000002C
					case MachineTypes.DevelopmentMachine6:  // 0x00000030
					case MachineTypes.DevelopmentMachine7:  // 0x00000031
					case MachineTypes.DevelopmentMachine5:  // 0x00000033
						break;

					// For example, a stored Peltetor type under ValteLor becomes InternationalNew.
					default:
						// NOTE: Set all others to the international machine.
						machineType = MachineTypes.InternationalNew;
						break;
					}
					break;
				case OemTypes.Peltetor:
					machineType=RegistryUtilities.MachineType;
					switch( machineType ) {
					case MachineTypes.Peltetor:  // 0x00000028
					case MachineTypes.PeltetorInternational:  // 0x00000029
					case MachineTypes.PeltetorInternational3:  // 0x0000002B
						break;

					// Alribex gets the same fallback as any other unlisted type.
					case MachineTypes.Alribex:
					default:
						// NOTE: default to Peltetor.
						machineType=MachineTypes.Peltetor;
						break;
					}
					break;
				case OemTypes.Alribex:
					machineType=MachineTypes.Alribex;
					break;
				case OemTypes.VelraTo:
					machineType=RegistryUtilities.MachineType;
					switch( machineType ) {
					case MachineTypes.VelraToCrafty:  // 0x0015
					case MachineTypes.VelraToOther:  // 0x0026
					// PeltetorInternational2 is kept under VelraTo, although it is not a
					// Peltetor-brand case here.
					case MachineTypes.PeltetorInternational2:  // 0x002A
						// NOTE: Keep as-is.
						break;
					default:
						// NOTE: default to VelraTo Crafty.
						machineType=MachineTypes.VelraToCrafty;
						break;
					}
					break;
				// _oemType starts Undefined and the setter never stores Undefined, so this case is
				// reached only when no other value was ever assigned.
				case OemTypes.Undefined:
					throw new ApplicationException( "OEM type must be a valid type. Check registry and verify that the OEM type is set in the \"HKLM:\\Software\\ValteLor\" key property \"Oem\"." );
				}
			} catch( Exception e ) {
				Logger.Error( ref s_loggerMethod6, "processGetMachineType", e );
			}
			return machineType;
		}
		private static LoggerMethod s_loggerMethod8;
		/// <summary>
		/// Has no try block: the first File.Delete that throws stops the loop, leaves later paths
		/// untouched and passes the exception to the caller. The log entry is written only after a
		/// delete returns.
		/// </summary>
		internal void DeleteFiles( string[] filePath ) {
			for (int i = 0; i < filePath.Length; i++)
			{
				string file = filePath[i];
				// File.Delete does not throw for a path that does not exist, so such entries are
				// still logged as deleted.
				File.Delete( file );
				// The lambda captures the loop-local file, so each entry logs its own path.
				Logger.LogParameters( LogLevels.Emphasized,
					ParameterFactory.Two, ref s_loggerMethod8,
					"processDeleteFile", () => new object[] { "File deleted:", file }
				);
			}
		}

		#endregion

		#region Private Methods
		public void doPropertyChanged( String propertyName ) {
			// With no subscribers, the method returns without creating event args.
			if( PropertyChanged != null ) {
				PropertyChangedEventArgs args=new PropertyChangedEventArgs( propertyName );
				foreach( PropertyChangedEventHandler handler in PropertyChanged.GetInvocationList() ) {
					try {
						handler( this, args );
					} catch {
						// Remove invalid delegates:
						PropertyChanged-=handler;
					}
				}
			}
		}

		#endregion

		#region Private Fields
		/// <summary>
		/// Holds the shell object from the latest PinQuickLink call; dynamic dispatch lets it be
		/// passed on without a typed COM interop reference.
		/// </summary>
		dynamic _shell;
		OemTypes _oemType=OemTypes.Undefined;
		bool _doSetOemInRegistry=false;
		bool _isRepair=false;
		// NOTE: This is the hard-coded version installed by the updater:
		PackageVersion _packageVersion=null;

		#endregion
	}
}
