/*
 * Acts as its own type descriptor so a property grid can be limited to chosen properties. Every
 * query except the property queries defers to TypeDescriptor's default description. GetProperties
 * builds one cached collection on its first call. At run time, if the resources give a property
 * count for the type or one of its base types, only the listed properties are kept and wrapped;
 * otherwise all properties are returned.
 */
namespace DravoTec.WinForms.Financial {
	using System;
    using System.Reflection;
	using System.Windows.Forms;
	using System.ComponentModel;
	
    [ToolboxItem(false)]
    public class PropertyGridCustomizer : ICustomTypeDescriptor	{
        #region ICustomTypeDescriptor
        #region Methods
        public string GetClassName() {
            return TypeDescriptor.GetClassName(this, true);
        }
        public AttributeCollection GetAttributes() {
            return TypeDescriptor.GetAttributes(this, true);
        }
        public string GetComponentName() {
            return TypeDescriptor.GetComponentName(this, true);
        }
        public TypeConverter GetConverter() {
            return TypeDescriptor.GetConverter(this, true);
        }
        public EventDescriptor GetDefaultEvent() {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        public PropertyDescriptor GetDefaultProperty() {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        public object GetEditor(Type editorBaseType) {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        public EventDescriptorCollection GetEvents() {
            return TypeDescriptor.GetEvents(this, true);
        }
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
            Filter(attributes);
            return pdc;
        }
        public PropertyDescriptorCollection GetProperties() {
            Filter(null);
            return pdc;
        }
     	/// <summary>
     	/// The true flag makes TypeDescriptor use the default description and skip this custom
     	/// descriptor, so the call does not recurse back into GetProperties.
     	/// </summary>
     	private PropertyDescriptorCollection GetPropertiesCore(Attribute[] attributes) {
    		if (attributes == null)
    			return TypeDescriptor.GetProperties(this, true);
    		else
   				return TypeDescriptor.GetProperties(this, attributes, true);
     	}
        /// <summary>
        /// Walks from the runtime type up through its base types and returns the first
        /// "&lt;TypeName&gt;.Num" resource that parses as an integer, with type set to the class
        /// that supplied it. For example, if only base class Bar has Bar.Num set to 3, the result
        /// is 3 and type is Bar. If no type has the entry, it returns 0 and type ends as null.
        /// </summary>
        private int GetPropertyCount(out Type type) {
        	string countText;
        	int count;
        	
        	// Get the number of properties to be shown
        	type = GetType();
        	while (type != null) {
        		countText = rm.GetString(type.Name + ".Num");
        		if (!string.IsNullOrEmpty(countText) && int.TryParse(countText, out count)) {
        			return count;
        		}
        		type = type.BaseType;
        	}
        	return 0;
        }
        private void Filter(Attribute[] attributes) {
        	Type type;
       		PropertyDescriptorCollection allProperties;
        	string className;
        	int count, i;
       		string propertyName;
        	
       		if (IsRunTime && rm == null) {
				rm = new ChartResources();
				rm.LoadExecutingResourceSet("Commands", null);
       		}
       		// Built once per instance; later calls return this cached collection whatever
       		// attributes they pass.
       		if (pdc != null)
       			return;
       		pdc = GetPropertiesCore(attributes);
       		if (!IsRunTime)
       			return;
            count = GetPropertyCount(out type);
            if (count > 0) {
            	allProperties = pdc;
				pdc = new PropertyDescriptorCollection(null);
            	className = type.Name;
				// Names are read from keys "<ClassName>.0" through count minus one, in that order.
				// Names containing a dot are skipped, and each kept name is looked up in the full
				// set and wrapped with the class name and resources.
				for (i = 0; i < count; i++) {
            		propertyName = rm.GetString(className + "." + i);
					if (propertyName.IndexOf(".") != -1)
						continue;
					pdc.Add(new CustomPropertyDescriptor(allProperties[propertyName], className, rm));
				}
        	}
       		return;
        }
        public object GetPropertyOwner(PropertyDescriptor pd) {
            return this;
        }
        #endregion
        #region Properties
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public virtual bool IsRunTime {
        	get {return false;}
        }
        #endregion
        #region Variables
        private PropertyDescriptorCollection pdc;	// property descriptors
		private ChartResources rm;
        #endregion
        #endregion
    }  // class PropertyGridCustomizer
} // namespace DravoTec.WinForms.Financial
