/*
 * Category item standing for one study type, labelled from the owner's resources using the name in
 * the type's StudyAttribute. The Study instance is created lazily, cached, and can be replaced
 * through SetStudy.
 */
using System;
using System.Globalization;
using System.Reflection;
using DravoTec.WinForms.CategBar;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial 
{
	internal class StudyItem : CategoryItem
	{
		internal StudyAttribute Attribute;
		private Financial financial;
		private Type studyType;
		private Study study;
		internal StudyItem(Financial owner, Type type)
		{
			this.studyType = type;
			this.Attribute = StudiesList.GetStudyAttribute(this.studyType);
			// Without the attribute the item keeps no owner and no text.
			if (this.Attribute == null)
			{
				return;
			}
			this.financial = owner;
			base.Text = ((IResourceProvider)this.financial).GetString(this.Attribute.Name + Study.StudyNameRes);
		}

		internal Study GetStudy()
		{
			if (this.study != null)
			{
				return this.study;
			}
			// Only a public parameterless constructor is found; without one the cached value,
			// still null, is returned and no instance is made.
			ConstructorInfo constructor = this.studyType.GetConstructor(new Type[0]);
			if (constructor == null)
			{
				return this.study;
			}
			this.study = (Study)constructor.Invoke(BindingFlags.Default, null, new object[0], CultureInfo.CurrentCulture);
			this.study.RunTime = true;
			return this.study;
		}

		internal void SetStudy(Study value)
		{
			this.study = value;
		}

		internal Type GetStudyType()
		{
			return this.studyType;
		}

		/// <summary>
		/// Reference comparison; false while no study is cached.
		/// </summary>
		internal bool IsCurrentStudy(Study value)
		{
			return this.study != null && this.study == value;
		}
	}
}
