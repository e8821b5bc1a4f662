namespace TalvaTec {
	using global::YACERuntime;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Reflection;
	using System.Windows;

	using ComponentModel = System.ComponentModel;

	/// <summary>
	/// Notifies binded controls when a DP property has changed
	/// </summary>
	public class NotifyDependencyObject : DependencyObject, INotifyPropertyChanged {
		protected static TraceSource STRACE = new TraceSource("NotifyDependencyObjectInternal", SourceLevels.All);

		protected TraceSource TRACE;
		static Dictionary<string, TraceSource> s_traceSources = new Dictionary<string, TraceSource>();

		/// <summary>
		/// Trace sources are shared per class type, keyed by the full name with any generic arity
		/// suffix cut off. For example "NS.Foo`1[[System.Int32, ...]]" becomes "NS.Foo", so every
		/// closed form of a generic class uses one source, named after the short name "Foo".
		/// </summary>
		protected NotifyDependencyObject() {

			// Create the trace source for this class type

			ThisClassTypeName = this.GetType().FullName.Split(new string[] { "`" }, StringSplitOptions.None)[0];

			if (!s_traceSources.ContainsKey(ThisClassTypeName)) {

				s_traceSources.Add(ThisClassTypeName, new TraceSource(this.GetType().Name.Split(new string[] { "`" }, StringSplitOptions.None)[0], SourceLevels.All));
			}

			// Instances of the same type always get the same TraceSource object from the shared
			// dictionary.
			TRACE = s_traceSources[ThisClassTypeName];
		}

		protected string ThisClassTypeName { get; private set; }

		/// <summary>
		/// Notify when the property has changed.
		/// </summary>
		/// <param name="propertyName"></param>
		protected void NotifyChange(string propertyName) {
			// The event is null while nothing is subscribed.
			if (PropertyChanged != null)
				PropertyChanged(this,
				   new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// A change has occurred in a property.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Get the dependency properties of an element type 
		/// that have specified categories
		/// </summary>
		/// <param name="elementType"></param>
		/// <param name="categories"></param>
		/// <returns></returns>
		public static List<ComponentModel.PropertyDescriptor> GetDependencyProperties(Type elementType, string[] categories) {

			List<ComponentModel.PropertyDescriptor> dependencyProperties = new List<ComponentModel.PropertyDescriptor>();

			var properties = ComponentModel::TypeDescriptor.GetProperties(elementType);

			string name;
			string category;
			Type type;

			foreach (ComponentModel::PropertyDescriptor descriptor in properties) {
				name = descriptor.Name;
				category = descriptor.Category;
				type = descriptor.PropertyType;

				// categories must not be null. Descriptors whose Category is not in the list are
				// skipped.
				if (categories.Contains(category)) {
					dependencyProperties.Add(descriptor);
				}
			}
			return dependencyProperties;
		}

		/// <summary>
		/// Get the dependency property fields of an element found in static  fields. Recurse base class fields also.
		/// </summary>
		/// <param name="elementType"></param>
		/// <returns></returns>
		public static List<FieldInfo> GetDependencyPropertyFieldInfos(Type elementType) {

			List<FieldInfo> dependencyProperties = new List<FieldInfo>();

			// Nothing left to recurse.
			if (elementType == null) {
				return dependencyProperties;
			}

			// Without binding flags only public fields are returned, and static fields declared on
			// a base class are not included. The recursion through BaseType collects those, so
			// derived fields come before base fields.
			FieldInfo[] fields = elementType.GetFields();

			foreach (var fieldInfo in fields) {
				if (fieldInfo.IsStatic && (fieldInfo.FieldType == typeof(DependencyProperty))) {
					dependencyProperties.Add(fieldInfo);
				}
			}

			// Recurse
			List<FieldInfo> baseProperties = GetDependencyPropertyFieldInfos(elementType.BaseType);

			if (baseProperties != null) {
				dependencyProperties.AddRange(baseProperties);
			}

			return dependencyProperties;
		}
	}

	/// <summary>
	/// Raised when the key of an item changes.
	/// </summary>
	public delegate void KeyChanged<T>(T oldKey, T newKey);

	/// <summary>
	/// An item with a key for keyed dictionary usage.
	/// </summary>
	public interface IKeyName<T> {
		T Key { get; set; }

		event KeyChanged<T> OnKeyChanged;
	}

	/// <summary>
	/// A class with a Name property for keyed dictionary usage.
	/// </summary>
	public class NamedDependencyObject : NotifyDependencyObject, IKeyName<String> {
		private static TraceSource s_traceNamedDependencyObject = new TraceSource("NamedDependencyObject", SourceLevels.All);

		public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(String), typeof(NamedDependencyObject));

		/// <summary>
		/// An unnamed instance gets a new GUID string, so its key differs from every other
		/// instance's key.
		/// </summary>
		public NamedDependencyObject() : this(Guid.NewGuid().ToString()) { }

		public NamedDependencyObject(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			this.Name = name;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
			base.OnPropertyChanged(e);

			if (e.Property == NameProperty) {
				// Fires for every Name change. The first assignment in the constructor reports a
				// null old value, but nothing can be subscribed yet at that point.
				OnKeyChanged?.Invoke((string)e.OldValue, (string)e.NewValue);
			}
		}

		public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
		public string TypeName { get => this.GetType().Name; }
		public string FullTypeName { get => this.GetType().FullName; }

		/// <summary>
		/// Create readable string representing ThisClassTypeName:Name
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			return String.Format("{0}:{1}", ThisClassTypeName, Name);
		}

		/// <summary>
		/// Raised when the key of the item is changed in any way.
		/// </summary>
		public event KeyChanged<String> OnKeyChanged;

		/// <summary>
		/// Key is the Name dependency property under another name, so setting Key also raises
		/// OnKeyChanged.
		/// </summary>
		public String Key { get => this.Name; set => this.Name = value; }
	}
}
