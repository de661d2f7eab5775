#region Using directives
using System;
using System.Resources;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
#endregion

namespace DravoTec.WinForms.Financial
{
	/// <summary>
	/// The <see cref="ChartResources"/> class gives access to the string table,
	/// bitmaps and cursors embedded in this assembly.
	/// </summary>
	internal class ChartResources : IDisposable
	{
		//*************************************************************
		/// <summary>
		/// Parameterless CTOR
		/// </summary>
		//*************************************************************
		public ChartResources()
		{
			m_cultureInfo		= null;
			m_resSet				= null;
		}
	#region private helper methods

		//*************************************************************
		/// <summary>
		/// Gets the current culture, wether it is set or not.
		/// </summary>
		//*************************************************************
		private CultureInfo CurrentCulture
		{
			// Culture for resource lookup. When none is set it falls back to the UI culture, while
			// GetCulture falls back to CurrentCulture, so the two can differ.
			get
			{
				if ( (m_cultureInfo == null) )
					return CultureInfo.CurrentUICulture;
				else
					return m_cultureInfo;
			}
		}

		//*******************************************************************
		/// <summary>
		/// Generate the resource name.
		/// </summary>
		/// <param name="a_StringName">The resource name to return.</param>
		/// <returns>A formated string with the resource name.</returns>
		//*******************************************************************
		internal static string GetQualifiedName( string a_StringName )
		{
			// Example: "StringTable" becomes "DravoTec.WinForms.Financial.StringTable".
			return typeof(Financial).Namespace + "." + a_StringName;
		}

		//*******************************************************************
		/// <summary>
		/// Creates and returns a resource manager.
		/// </summary>
		/// <param name="a_StringName">The name of the string assiciated with the resource to create the resource
		/// manager for.</param>
		/// <param name="a_type">The type of the resource to create the resource manager for.</param>
		/// <param name="a_assembly">The assembly to create the resource manager for.</param>
		/// <returns>A reference to the resource manager belonging to 'a_type'.</returns>
		//*******************************************************************
		internal static ResourceManager CreateResourceManager( string a_StringName, 
			Type a_type, Assembly a_assembly )
		{
			// The type is passed as the manifest-resource anchor alongside the assembly; a null
			// type is accepted here.
			return new ResourceManager( GetQualifiedName( a_StringName ), a_assembly, a_type );
		}

		//*******************************************************************
		/// <summary>
		/// Returns the resource set.
		/// </summary>
		/// <param name="a_StringName">The name of the resource to set.</param>
		/// <param name="a_type">The type of the resource to set.</param>
		/// <param name="a_assembly">The assembly to set.</param>
		/// <returns>A <see cref="ResourceSet"/>.</returns>
		//*******************************************************************
		internal ResourceSet LoadResourceSet( string a_StringName, Type a_type, Assembly a_assembly )
		{
			// start this step by getting an instance to the resource manager
			ResourceManager resMgr = CreateResourceManager( a_StringName, a_type, a_assembly );

			// returns
			return resMgr.GetResourceSet( CurrentCulture, true, true );
        }

		//*******************************************************************
		/// <summary>
		/// Gets the set of resources belonging to type 'a_type'.
		/// </summary>
		/// <param name="a_StringName">The name of the string assiciated with the resource to return
		/// the resource set for.</param>
		/// <param name="a_type">The type of the resource to return the
		/// resource set for.</param>
		/// <returns>A reference to the resource set belonging to 'a_type'.</returns>
		//*******************************************************************
		internal ResourceSet LoadExecutingResourceSet( string a_StringName, Type a_type )
		{
			// Always reads from the assembly that contains this class, not from the caller's
			// assembly.
			return LoadResourceSet( a_StringName, a_type, Assembly.GetExecutingAssembly() );
		}

		//*******************************************************************
		/// <summary>
		/// Loads the 'StringTable' resource set if it has not been loaded already.
		/// </summary>
		//*******************************************************************
		private void LoadMainResSet ()
		{
			// Loaded once and cached, so a later SetCulture does not change strings already loaded
			// through this instance.
			if ( m_resSet == null )
			{
				m_resSet =LoadExecutingResourceSet( "StringTable", null );
			}
		}

		//*******************************************************************
		/// <summary>
		/// Gets the bitmap object from the embedded resources.
		/// </summary>
		/// <param name="a_FileName">The name of the file to return.</param>
		/// <returns>A reference to the new instance of a bitmap file (picture).</returns>
		//*******************************************************************
		internal Bitmap LoadBitmap( string a_FileName )
		{
			// The Type overload qualifies the file name with this type's namespace, so names are
			// given without a namespace prefix.
			return new Bitmap(GetType(), a_FileName );
		}

	#endregion

		//*******************************************************************
		/// <summary>
		/// Gets the specified string resource out of the main resource.
		/// </summary>
		/// <param name="a_Key">The specfic key string.</param>
		/// <returns>A reference to the string identified by the specified key.</returns>
		//*******************************************************************
		internal string GetString (string a_Key)
		{
			if ( m_resSet == null )
			{
				// Loads the main resource if it's not done yet.
				LoadMainResSet();
			}

			// Relies on the cached set being loaded by the check above.
			string myString = m_resSet.GetString( a_Key );

			// A missing key yields an empty string, never null. Callers such as
			// CustomPropertyDescriptor test Length to detect a missing key.
			if ( myString == null )
				return string.Empty;

			// Returns the desired resource
			return myString;
		}

		//*******************************************************************
		/// <summary>
		/// Gets the mouse cursor object from the embedded resources.
		/// </summary>
		/// <param name="fileName">The name of the file to return.</param>
		/// <returns>
		/// A reference to the new instance of a cursor file (mouse).
		/// </returns>
		//*******************************************************************
		internal Cursor LoadCursor( string fileName )
		{
			// Same rule as LoadBitmap: the name is resolved relative to this type's namespace.
			return new Cursor(GetType(), fileName);
		}

		//*******************************************************************
		/// <summary>
		/// Gets the <see cref="System.Globalization.CultureInfo"/>
		/// in use, falling back to the current culture.
		/// </summary>
		//*******************************************************************
		public CultureInfo GetCulture()
		{
			// Formatting culture. It falls back to CurrentCulture, unlike the resource lookup,
			// which uses CurrentUICulture.
			if ( (m_cultureInfo == null) )
				return CultureInfo.CurrentCulture;
			else
				return m_cultureInfo;
		}

		//*******************************************************************
		/// <summary>
		/// Sets the <see cref="System.Globalization.CultureInfo"/> to use.
		/// </summary>
		//*******************************************************************
		public void SetCulture( CultureInfo value )
		{ 
			// Null restores the fallbacks.
			m_cultureInfo = value;
		}

		//*******************************************************************
		/// <summary>
		/// Disposes the private resouce member.
		/// </summary>
		//*******************************************************************
		void IDisposable.Dispose()
		{
			// Only the cached string table is owned and disposed; bitmaps and cursors belong to
			// their callers.
			if (m_resSet != null)
				m_resSet.Dispose();
		}

		private CultureInfo m_cultureInfo;
		private ResourceSet m_resSet;
	};
}
