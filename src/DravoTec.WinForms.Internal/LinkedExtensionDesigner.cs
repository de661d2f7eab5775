using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	///  Designer for linked extension components in DravoTec.
	/// </summary>
    public class LinkedExtensionDesigner : ComponentDesigner
	{
		#region variable

		private const string		chartPropertyName = "Chart";
		private const string		itemName = "Select a Chart";

		private IComponent			extension;

		internal bool				filterEnabled = true;

		#endregion variable

		#region init

		/// <summary>
		///  Constructs a new instance of this class.
		/// </summary>
		public LinkedExtensionDesigner()
		{
		}

		#endregion init

		/// <summary>
		///  The PreFilterProperties method is called immediately
		///  before properties are put into the instance of
		///  PropertyDescriptor. You may wish to override this
		///  to provide code that will filter changes that will
		///  occur to an objects properties.
		/// </summary>
		protected override void PreFilterProperties(IDictionary properties)
		{
			#region variable

			PropertyDescriptor[]			kept;
			ILinkedExtension				le;

			#endregion variable

			base.PreFilterProperties(properties);

			if (filterEnabled)
			{
				kept = new PropertyDescriptor[4];

				kept[0] = (PropertyDescriptor)properties[("Name")];
				kept[1] = (PropertyDescriptor)properties[("DynamicProperties")];
				kept[2] = (PropertyDescriptor)properties[("ID")];
				kept[3] = (PropertyDescriptor)properties[("EnableViewState")];

				le = extension as ILinkedExtension;

				if ((le == null) || (le.Chart == null))
				{
					properties.Clear();
				}

				properties[("Chart")] = TypeDescriptor.GetProperties(this).Find(chartPropertyName, false);

				foreach (PropertyDescriptor prop in kept)
				{
					if (prop != null)
					{
						properties[(prop.Name)] = prop;
					}
				}
			}
			else
			{
				properties[("Chart")] = TypeDescriptor.GetProperties(this).Find(chartPropertyName, false);
			}
		}

		/// <summary>
		///  Initializes this designer. All designers are required to implement
		///  this method.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			#region variable

			IComponentChangeService		ccs;

			#endregion variable

			base.Initialize(component);
		
			ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));

			if (ccs != null)
			{
				ccs.ComponentRemoving += new ComponentEventHandler(_OnComponentRemoving);
			}

			extension = component;
		}

		/// <summary>
		///  Called when a component is going to be removed.
		///  If the chart or the extension itself is being removed,
		///  the value of the property Chart is set to null.
		/// </summary>
		private void _OnComponentRemoving(object sender, ComponentEventArgs args)
		{
			#region variable

			IComponentChangeService		ccs;

			#endregion variable

			if ((args.Component != extension) && (args.Component != Chart))
			{
				return;
			}

			Chart = null;

			//  because this linkext can count on nobody to receive certain events
			//  anymore, disconnect all handlers
			ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));

			if (ccs != null)
			{
				ccs.ComponentRemoving -= new ComponentEventHandler(this._OnComponentRemoving);
			}
		}

		/// <summary>
		///  Chart is the property we expose to the drop-down menu
		///  to allow the user to "subscribe" to the extension.
		/// </summary>
		[
		DefaultValue(itemName),
		Editor(typeof(DropDownEditor), typeof(UITypeEditor))
		]
		public object Chart
		{
			get
			{
				#region variable

				ILinkedExtension	le;
				DravoTec.WinForms.Chart	chart;
				object		result;

				#endregion variable

				le = extension as ILinkedExtension;

				if (le != null)
				{
					chart = le.Chart;
				}
				else
				{
					chart = null;
				}

				if (chart == null)
				{
					result = itemName;
				}
				else
				{
					result = chart;
				}

				return (result);
			}
			set
			{
				#region variable

				ILinkedExtension				le;
				IComponentChangeService		ccs = null;

				#endregion variable

				le = extension as ILinkedExtension;

				if (le != null)
				{
					ccs = (IComponentChangeService)(extension.Site.GetService(typeof(IComponentChangeService)));

					if (!(value is string))
					{
						le.Chart = value as DravoTec.WinForms.Chart;
						_UpdateActionList();
					}
					else
					{
						_UpdateActionList();
						le.Chart = null;
					}

					if (ccs != null)
					{
						ccs.OnComponentChanged(extension, null, null, null);
					}

					TypeDescriptor.Refresh(extension);
				}
				else
				{
					ShowChartWarning(true);
				}
			}
		}

		/// <summary>
		///  Refreshes the action list of the designer of the linked chart.
		/// </summary>
		private void _UpdateActionList()
		{
			#region variable

			IDesignerHost		host = null;
			IComponent			component = null;
			IDesigner			designer = null;
			ILinkedExtension	le;
			DravoTec.WinForms.Chart	chart;

			#endregion variable

			chart = null;
			le = null;
			le = extension as ILinkedExtension;

			if (le != null)
			{
				chart = le.Chart;
			}

			if (chart != null)
			{
				host = chart.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			}

			if (host != null)
			{
				component = chart;
			}

			if (component != null)
			{
				designer = host.GetDesigner(component);
			}

			if (designer != null)
			{
				designer.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, designer, new object[] {});
			}
		}

		/// <summary>
		///  This function is called in order to display a warning message
		///  depending on whether we found a chart in the form.
		/// </summary>
		internal static void ShowChartWarning(bool warning)
		{
			System.Windows.Forms.MessageBoxButtons		btn;
			System.Windows.Forms.MessageBoxIcon			icn;
			string															txt;

			btn = System.Windows.Forms.MessageBoxButtons.OK;
			icn = System.Windows.Forms.MessageBoxIcon.Exclamation;

			if (warning)
			{
				txt = "A chart was found in your form but the extension can not attach to it.\n" +
							"Please close the project, re-open it and set the Chart property for this extension using the Property Editor.";
			}
			else
			{
				txt = "No chart was found in your form.\n" +
							"Please drop a Chart from the Toolbox in order to use this extension at design-time.";
			}

			System.Windows.Forms.MessageBox.Show(txt, "Warning ...", btn, icn);
		}

		/// <summary>
		///  Creates a chart and an extension of the given type, links the
		///  extension to the chart and adds both to the host's container.
		///  This function returns an array containing the components.
		/// </summary>
		public static IComponent[] CreateComponentsCore (IDesignerHost host, Type extensionType)
		{
			#region variable

			IComponent				chartComponent = null, extensionComponent = null;
            ITypeResolutionService resolution;
			#endregion variable

			resolution = (ITypeResolutionService)(host.GetService(typeof(ITypeResolutionService)));

			if (resolution != null)
			{
				try
				{
					resolution.ReferenceAssembly(typeof(DravoTec.WinForms.Chart).Assembly.GetName());
					
					string assemblyName = typeof(DravoTec.WinForms.Chart).Assembly.GetName().Name;

					System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(assemblyName + ".Adornments");
			
					resolution.ReferenceAssembly(assembly.GetName());
					resolution.ReferenceAssembly(extensionType.Assembly.GetName());
				}
				catch {}
			}
					
			Type	chartType = resolution.GetType(typeof(DravoTec.WinForms.Chart).FullName);

			chartComponent = (IComponent)chartType.GetConstructor(Type.EmptyTypes).Invoke(null);

			extensionType = resolution.GetType(extensionType.FullName);

			extensionComponent = (IComponent)extensionType.GetConstructor(Type.EmptyTypes).Invoke(null);

			try
			{
				(extensionType).InvokeMember(chartPropertyName,  BindingFlags.Default | BindingFlags.SetProperty, null ,extensionComponent, new object[] {chartComponent});
			}
			catch
			{
				LinkedExtensionDesigner.ShowChartWarning(true);
			}

			if (host.Container != null)
			{
				host.Container.Add(chartComponent);
				host.Container.Add(extensionComponent);
			}
				
			return new IComponent[2] {chartComponent, extensionComponent};
		}
	}
}
