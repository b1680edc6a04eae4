using System.Collections.ObjectModel;

namespace Quest.PowerGUI.Engine.Shell {
	/// <summary>
	/// Provides details of a specific snap-in that is registered with .Net Framework version 2 or higher.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Appears different from the core object model in that all the properties are concrete, not interface based.
	/// There are two reasons for this. Firstly, the properties may be able to be read directly. However, given
	/// that we don't know if the snap-in is defining the members in the normal .Net fashion, we must use the
	/// slow moving PSObject members. Secondly, we want to be able to type some properties here. The interfaces
	/// would not allow us to call methods with signatures other than those defined in the interfaces.
	/// </para>
	/// <para>
	/// This class does not have the public constructors or properties from the PowerShell SDK class that it models.
	/// Those constructors and properties only apply to runspaces. On a snap-in, <b>LogPipelineExecutionDetails</b>
	/// is ignored.
	/// </para>
	/// <para>
	/// This class does not know about PowerShell V2 modules. A snap-in could theoretically be part of a module
	/// but this is not covered.
	/// </para>
	/// </remarks>
	/// <seealso cref="MonadShell"/>
	/// <seealso cref="MonadShell.AvailableSnapins"/>
	public class MonadSnapinInfo {
		/// <summary>
		/// Initializes a new instance of this class, storing the object with which to make requests.
		/// </summary>
		/// <param name="snapin">The snap-in object from which to get properties.</param>
		/// <exception cref="System.ArgumentNullException">
		/// Raised when <paramref name="snapin"/> is <b>null</b>
		/// </exception>
		public MonadSnapinInfo(MonadObject snapin) {
            // Rejecting null here is what lets every getter below dereference Object without its
            // own check. m_Object is assigned only in this constructor, so it stays non-null for
            // the life of the instance.
            if (snapin == null) {
                throw new System.ArgumentNullException();
            }
            // The reference is kept rather than read eagerly. Each getter fetches its value on
            // every access, so two reads of the same property can differ if the underlying object
            // changes between them.
            m_Object = snapin;
		}

		/// <summary>
		/// Holds the reference to the snap-in object whose properties are to be interrogated.
		/// </summary>
		MonadObject m_Object;

		/// <summary>
		/// Gets the snap-in application base path.
		/// </summary>
		/// <value>
		/// <para>The path where the snap-in module resides.</para>
		/// </value>
		/// <remarks>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </remarks>
        public string ApplicationBase {
            get {
                // The string passed to GetProperty must match the member name on the wrapped
                // snap-in object. Renaming a C# property here is free, but changing the string
                // changes which member is read.
                return Object.GetProperty<string>("ApplicationBase");
            }
        }

		/// <summary>
		/// Gets the snap-in's assembly name
		/// </summary>
		/// <value>
		/// <para>
		/// The name of the assembly containing the snap-in.
		/// </para>
		/// </value>
		/// <remarks>
		/// <para>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </para>
		/// <para>
		/// Name is <b>AssemblyName</b> to match the <b>SnapInInfo</b>, although
		/// <b>Assembly</b> would be a better name here.
		/// </para>
		/// </remarks>
        public string AssemblyName {
            get {
                // The looked-up name stays "AssemblyName" regardless of how the wrapper property
                // is named, because that is the member name on the wrapped object.
                return Object.GetProperty<string>("AssemblyName");
            }
        }

		/// <summary>
		/// Gets a description of the snap-in
		/// </summary>
		/// <value>
		/// <para>
		/// Text describing the snap-in.
		/// </para>
		/// </value>
		/// <remarks>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </remarks>
        public string Description {
            get {
                return Object.GetProperty<string>("Description");
            }
        }

		/// <summary>
		/// Gets the data formatting files in a snap-in.
		/// </summary>
		/// <value>
		/// <para>
		/// The list of formatting files from the snap-in.
		/// </para>
		/// </value>
		/// <remarks>
		/// <para>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </para>
		/// <para>
		/// No programmatic mechanism is available to request specific formats from a snap-in.
		/// </para>
		/// </remarks>
        public Collection<string> Formats {
            get {
                // The collection comes straight from GetProperty on each call. Callers should
                // treat each access as a fresh read rather than hold it expecting later updates.
                return Object.GetProperty<Collection<string>>("Formats");
            }
        }

		/// <summary>
		/// Gets a value indicating whether this is a default snap-in (as opposed to a custom snap-in).
		/// </summary>
		/// <value>
		/// <para><see langword="true"/> if this is a default snap-in, or <see langword="false"/> otherwise.</para>
		/// </value>
		/// <remarks>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </remarks>
        public bool IsDefault {
            get {
                // The result is a non-nullable bool, so the type argument must stay bool. Changing
                // it to bool? would change what callers see when the member has no value.
                return Object.GetProperty<bool>("IsDefault");
            }
        }

		/// <summary>
		/// Gets the name of the module that implements the snap-in.
		/// </summary>
		/// <value>
		/// <para>
		/// The name of the assembly that contains the code to load the snap-in.
		/// </para>
		/// </value>
		/// <remarks>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </remarks>
        public string ModuleName {
            get {
                // This reads ModuleName, which is a separate member from AssemblyName. Keep the
                // two lookups distinct even when they hold the same text for a given snap-in.
                return Object.GetProperty<string>("ModuleName");
            }
        }

		/// <summary>
		/// Gets the PowerShell version for which the snap-in was written.
		/// </summary>
		/// <value>
		/// <para>
		/// The version of PowerShell for which the snap-in was written.
		/// </para>
		/// </value>
		/// <remarks>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </remarks>
        public System.Version PSVersion {
            get {
                // The value is requested as System.Version rather than as a string. Callers can
                // compare versions directly, and the member on the wrapped object must be
                // convertible to that type.
                return Object.GetProperty<System.Version>("PSVersion");
            }
        }

		/// <summary>
		/// Gets the name of the snap-in, but not including the vendor.
		/// </summary>
		/// <value>
		/// <para>
		/// The name of the snap-in.
		/// </para>
		/// </value>
		/// <remarks>
		/// <para>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </para>
		/// <para>
		/// The snap-in may install an alias for itself in this name form.
		/// </para>
		/// </remarks>
        public string Name {
            get {
                // This is the short name without the vendor part, and it is read as is with no
                // trimming or combining.
                return Object.GetProperty<string>("Name");
            }
        }

		/// <summary>
		/// Gets the list of type files in the snap-in.
		/// </summary>
		/// <value>
		/// <para>The list of type files.</para>
		/// </value>
		/// <remarks>
		/// <para>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </para>
		/// <para>
		/// No programmatic mechanism is available to request specific types from a snap-in.
		/// </para>
		/// </remarks>
        public Collection<string> Types {
            get {
                // Like Formats, this is fetched again on every access.
                return Object.GetProperty<Collection<string>>("Types");
            }
        }

		/// <summary>
		/// Gets the name of the snap-in manufacturer in localizable form.
		/// </summary>
		/// <value>
		/// <para>The name of the company or vendor providing the snap-in.</para>
		/// </value>
		/// <remarks>
		/// <para>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </para>
		/// <para>
		/// May be represented by a <i>resource reference</i> such as is used inside <i>.mcl</i> files.
		/// </para>
		/// </remarks>
        public string Vendor {
            get {
                // The text is returned unresolved. If it holds a resource reference, callers get
                // the reference text, not the localized vendor name.
                return Object.GetProperty<string>("Vendor");
            }
        }

		/// <summary>
		/// Gets the version of the snap-in.
		/// </summary>
		/// <value>
		/// <para>
		/// The version of the snap-in.
		/// </para>
		/// </value>
		/// <remarks>
		/// Obtained from the property of a PowerShell SnapInInfo (PowerShell SDK) object.
		/// </remarks>
        public System.Version Version {
            get {
                // This is the snap-in's own version, as distinct from PSVersion above, which uses
                // the "PSVersion" member. Take care not to swap the two lookup strings.
                return Object.GetProperty<System.Version>("Version");
            }
        }

		/// <summary>
		/// Gets a value indicating whether the snap-in should log pipeline execution details.
		/// </summary>
		/// <value>
		/// <para>
		/// <see langword="true"/> if the snap-in detects executed pipelines and logs the event,
		/// otherwise <see langword="false"/>.
		/// </para>
		/// </value>
		/// <remarks>
		/// <para>
		/// Obtained from the property of a PowerShell Runspace (PowerShell SDK) object.
		/// The PowerShell help file does not mention what method is used to enable pipeline
		/// logging at the snap-in level.
		/// </para>
		/// <para>
		/// Not all snap-ins may check this property. They may need to explicitly register
		/// pipeline invocation event handlers to monitor execution.
		/// </para>
		/// <para>
		/// This property is not defined in the PowerShell help file as of PowerShell 1.0. 
		/// </para>
		/// </remarks>
        public bool LogPipelineExecutionDetails {
            get {
                // The lookup uses the member name the remarks above attribute to Runspace. The
                // wrapper passes the name through unchanged, so it only yields a meaningful value
                // if the wrapped object exposes this member.
                return Object.GetProperty<bool>("LogPipelineExecutionDetails");
            }
        }

		/// <summary>
		/// Gets the stored snap-in object. 
		/// </summary>
		/// <value>
		/// <para>The object from which to read properties.</para>
		/// </value>
		/// <remarks>
		/// <para>
		/// The object that was passed to the constructor.
		/// </para>
		/// <para>
		/// This is a private property, and it is not possible to call methods on the object.
		/// </para>
		/// </remarks>
		private MonadObject Object {
			get {
				// The field is returned directly with no null check, relying on the constructor
				// having rejected null.
				return m_Object;
			}
		}
	}
}
