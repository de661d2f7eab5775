/*
 * Presents a docked side bar for the Analytical chart with a price studies list, a technical
 * studies list and a drawing features list, plus a hidden-or-shown property grid category for
 * editing the chosen object. Attaching a Financial owner runs Init, which rebuilds images and
 * categories from the chart's current studies and drawings and subscribes OnClick. Clicks toggle
 * study or feature visibility, add studies, or route the clicked item through ConfigureItem into
 * SetConfigurableObject, which feeds the property grid. The chart calls the internal methods to
 * keep the drawing feature list and study checkmarks in step with its own collections. The current
 * category index and the list scroll position are persisted through IPersistable.Serialize.
 */
namespace DravoTec.WinForms.Financial
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms;
	using DravoTec.WinForms.CategBar;
	using DravoTec.WinForms.CategBar.Internal;
	using DravoTec.WinForms.Financial.Internal;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Serves as container for the technical studies collection in the Analytical chart.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class AnalyticalCategoryBar:CategoryBar, IPersistable
	{
		/// <summary>
		/// Flag bit tested against the persistence file contents; when it is clear, Serialize stops
		/// after the current category and the scroll position is neither read nor written.
		/// </summary>
		private const int ScrollPositionContents = 0x40000;

		private Financial fin;
		/// <summary>
		/// Index into Categories; -1 means no saved category, which lets SyncCategories choose
		/// between the price and technical lists.
		/// </summary>
		private int currentCategory;
		/// <summary>
		/// Scroll offset restored onto a category list by SetCurrentCategory; reset to 0 whenever
		/// the user selects a category.
		/// </summary>
		private int scrollPosition;
        private PropertyGridContainer pgContainer;
        /// <summary>
        /// Gates whether SetConfigurableObject may show and activate the property grid category
        /// when an object is configured.
        /// </summary>
        private bool propertyGridInitialized = false;
        /// <summary>
        /// Cleared by Init when the unmanaged code permission demand fails; the property grid is
        /// then neither fed nor hosted.
        /// </summary>
        private bool propertyGridSupported = true;

		/// <summary>
		/// Initializes a new instance of the AnalyticalCategoryBar class.
		/// </summary>
		public AnalyticalCategoryBar()
		{
			this.ZOrder = 5;
			// Starts with no saved category so the first SyncCategories picks one from the lists'
			// selections.
			this.currentCategory = -1;
			this.Dock = DefaultDock;
		}

		internal Financial Financial
		{
			get
			{
				return this.fin;
			}
			set
			{
				this.fin = value;
				// Init rebuilds everything, so it runs only when the owner actually changes;
				// AddBar is still called on every assignment.
				if(((ICategoryBar) this).OwnerExtension != this.fin)
				{
					((ICategoryBar) this).OwnerExtension = this.fin;
					this.Init();
				}
				this.fin.Core.AddBar(this, false);
			}
		}

		internal bool IsAttached
		{
			get
			{
				return this.fin != null && this.fin.IsAttached;
			}
		}

		/// <summary>
		/// Base state is serialized first; a missing CurrentCategory value defaults to -1 and a
		/// missing ScrollPosition to 0.
		/// </summary>
		void IPersistable.Serialize(bool reading, IPersistBase p)
		{
			base.Serialize(reading, p);
            p.Serialize("CurrentCategory", ref this.currentCategory, -1);
			if(((int) p.FileContents & ScrollPositionContents) == 0)
			{
				return;
			}
			// When reading with a category list selected, the list's live scroll offset is copied
			// into scrollPosition before it is passed by ref to p.Serialize.
			if(reading && this.IsCategoryList(this.SelectedCategory))
			{
				this.scrollPosition = ((CategoryList) this.SelectedCategory.Client).ScrollPosition;
			}
			p.Serialize("ScrollPosition", ref this.scrollPosition, 0);
		}

		/// <summary>
		/// Gets and sets whether this category bar is visible.
		/// </summary>
		[NotifyParentProperty(true)]
		public override bool Visible 
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				if(!this.IsAttached)
				{
					return;
				}
				// Relayout only matters while the Analytical gallery is shown, since showing or
				// hiding the bar changes the space its chart gets.
				if(this.fin.Gallery.Current == Galleries.Gallery.Analytical)
				{
					this.fin.Gallery.Analytical.ParentChart.UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Records the category's position for persistence, selects it, and for a list category
		/// also configures its selected item and restores the saved scroll offset.
		/// </summary>
		private void SetCurrentCategory(Category cat)
		{
			this.currentCategory = this.Categories.IndexOf(cat);
			this.SelectedCategory = cat;
			if(cat == null || !this.IsCategoryList(cat))
			{
				return;
			}
			this.ConfigureItem(cat);
			((CategoryList) cat.Client).ScrollPosition = this.scrollPosition;
		}

		// ************************************************** event handling

		private void OnClick(object sender, CategoryEventArgs e)
		{
			switch(e.CategoryEvent)
			{
				// Returns directly so a category switch skips the item handling and Refresh below.
				case CategoryEvent.Selected:
					this.scrollPosition = 0;
					this.SetCurrentCategory(e.Category);
					return;
                case CategoryEvent.LinkClicked:
                    break;
				case CategoryEvent.Checked:
					if(e.CategoryObject is DrawingFeatureItem)
					{
						DrawingFeature feature = ((DrawingFeatureItem) e.CategoryObject).GetFeature();
						feature.Visible = !feature.Visible;
						break;
					}
					if(e.CategoryObject is StudyItem)
					{
						StudyItem item = (StudyItem) e.CategoryObject;
						StudiesCollection studies = this.fin.Gallery.Analytical.Studies;
						// Simple moving averages and unknown study types are bound per item,
						// because the list can hold several of them; every other type is looked up
						// by type in the chart's studies.
						Study s = item.Attribute.StudyType == AnalyticalStudy.SimpleMovingAverage || item.Attribute.StudyType == AnalyticalStudy.Unknown ? item.GetStudy() : studies.FindStudy(item.Attribute.StudyType);
						// An absent or detached study is added to the chart; an attached one only
						// has its visibility flipped.
						if(s == null || !s.IsAttached)
							studies.Add(item.GetStudy());
						else
							s.Visible = !s.Visible;
					}
					break;
				default:
					// Unhandled events return without a refresh.
					return;
			}
			if(e.CategoryObject == null)
			{
				return;
			}
			// Separator clicks open the drawing features command menu at the separator icon; any
			// other CategoryItem is sent to the property grid.
			if(e.CategoryObject is SeparatorCategoryItem)
			{
				SeparatorCategoryItem separator = e.CategoryObject as SeparatorCategoryItem;
				if(separator != null)
				{
					((ICommandCollection) this.fin.Gallery.Analytical.commandCollection).ShowCommandMenu(this.fin.Gallery.Analytical.commandCollection[this.fin.CommandHandler.ToCommandId(FinCommandID.DrawingFeatures)], 19, ((IDockableBar) this).Control, separator.GetIconLocation(), null, CommandMenuFlags.None, null);
				}
			}
			else if(e.CategoryObject is CategoryItem)
			{
				this.ConfigureItem(e.CategoryObject as CategoryItem);
			}
			this.Refresh();
		}

		private Category AddCategory(int image, string text,
			ICategory client)
		{
			Category c = this.Categories.Add();
			c.Picture = image;
			c.Text = text;
			c.Client = client;
			return c;
		}

		private CategoryList CreateList()
		{
			CategoryList list = new CategoryList();
			list.Mode = CategoryListMode.List;
			list.ShowSelected = true;
            list.ShowFullRow = true;
			return list;
		}

		/// <summary>
		/// Builds the fixed configurators, binds them to existing studies, then picks the
		/// selection.
		/// </summary>
		private CategoryList CreateStudiesList(bool priceStudies)
		{
			CategoryList list = this.CreateList();
			this.AddItems(list, priceStudies);
			this.SelectVisibleStudy(list, priceStudies);
			return list;
		}

		private StudyItem CreateStudyConfigurator(System.Type studyType)
		{
			StudyItem cfg = new StudyItem(
				this.fin, studyType);
			cfg.CheckBox = true;
			cfg.Picture = 4;
			cfg.Selectable = true;
			return cfg;
		}

		private DrawingFeatureItem CreateDrawingFeatureConfigurator(DrawingFeature df)
		{
			return new DrawingFeatureItem(df);
		}

		private void AddItems(CategoryList list, bool priceStudies)
		{
			// Price studies take StudiesList.Types indices [0, EndPricesStudy) and technical
			// studies [EndPricesStudy, Types.Length); with EndPricesStudy 5 and 12 types the lists
			// get 5 and 7 items.
			int end = (priceStudies ? StudiesList.EndPricesStudy : StudiesList.Types.Length);
			for(int i=(priceStudies ? 0 : StudiesList.EndPricesStudy); i<end; i++)
			{
				list.Items.Add(this.CreateStudyConfigurator(StudiesList.Types[i]));
			}
			if(list.Items.Count > 0)
				list.SelectedIndex = 0;
			this.AddStudies(list, priceStudies);
		}

		private void AddStudies(CategoryList list, bool priceStudies)
		{
			foreach(Study s in this.fin.Gallery.Analytical.Studies)
			{
				if(s.IsPriceStudy != priceStudies)
					continue;
				System.Type type = s.GetType();
				// Static studies and simple moving averages each get an extra item appended after
				// the fixed configurators, one per study instance.
				if(type == typeof(StaticStudy) || type == typeof(SimpleMovingAverage))
				{
					StudyItem item = this.CreateStudyConfigurator(type);
					item.SetStudy(s);
					list.Items.Add(item);
					continue;
				}
				int index = this.FindConfigurator(list, type);

				// A study whose type has no configurator in this list is left out.
				if(index == -1)
					continue;

				(list.Items[index] as StudyItem).SetStudy(s);
			}
		}

		/// <summary>
		/// Selects the lowest list index among the visible studies of this kind; for example
		/// visible studies at 3 and 1 select 1, and with none visible in a 7 item list index 0 is
		/// selected.
		/// </summary>
		private void SelectVisibleStudy(CategoryList list, bool priceStudies)
		{
			int count = list.Items.Count;
			int selected = count;
			foreach(Study s in this.fin.Gallery.Analytical.Studies)
			{
				if(s.IsPriceStudy != priceStudies || !s.Visible)
					continue;
				int index = this.FindConfigurator(list, s);
				if(index != -1 && index < selected)
					selected = index;
			}
			if(selected == count)
				selected = count > 0 ? 0 : -1;
			if(selected != -1)
				list.SelectedIndex = selected;
		}

		/// <summary>
		/// Both overloads cast every item to StudyItem, so they are meant only for the two studies
		/// lists.
		/// </summary>
		private int FindConfigurator(CategoryList list, Study study)
		{
            CategoryItems items = list.Items;
            for (int i = 0; i < items.Count; i++)
			{
                if ((items[i] as StudyItem).IsCurrentStudy(study))
                    return i;
			}
			return -1;
		}

		private int FindConfigurator(CategoryList list, System.Type studyType)
		{
            CategoryItems items = list.Items;
            for (int i = 0; i < items.Count; i++)
			{
				if((items[i] as StudyItem).GetStudyType() == studyType)
					return i;
			}
			return -1;
		}

        private CategoryList CreatePriceStudiesList()
        {
            return this.CreateStudiesList(true);
        }

		private CategoryList CreateTechnicalStudiesList()
		{
			return this.CreateStudiesList(false);
		}

		private Bitmap MakeSpecialTransparent(Bitmap bitmap)
		{
			try
			{
				// The top-left pixel's color becomes transparent; an ArgumentException leaves the
				// bitmap unchanged.
				bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
			}
			catch(ArgumentException)
			{
			}
			return bitmap;
		}

		private void InitImages()
		{
			System.Resources.ResourceSet rs = this.fin.Resources.LoadExecutingResourceSet("res.Icons", null);
			this.ImageBig = (Bitmap) rs.GetObject("LegendBig.bmp", false);
            this.ImageSmall = (Bitmap)rs.GetObject("LegendSmall.bmp", false);
		}

		/// <summary>
		/// Tears down state from a previous Init: disposes the big image, drops all categories and
		/// unhooks OnClick so the later subscription is not doubled.
		/// </summary>
		private void TerminateImages()
		{
			if(this.ImageBig != null)
			{
				this.ImageBig.Dispose();
			}
			this.Categories.Clear();
			this.Click -= new CategoryEventHandler(this.OnClick);
		}

		/// <summary>
		/// Add order fixes each category's index: price, technical, drawing features, then the
		/// property grid category, which the Mode-based lookup properties below read by position.
		/// </summary>
		private void InitCategories()
		{
			IResourceProvider p = this.fin;
			this.AddCategory(1,
				p.GetString("PriceStudiesListText"), this.CreatePriceStudiesList());
			this.AddCategory(2,
				p.GetString("TechnicalStudiesListText"), this.CreateTechnicalStudiesList());
			this.AddCategory(0,
				p.GetString("DrawingFeaturesListText"), this.CreateDrawingFeaturesList());
            this.InitAuxiliaryCategories();
			this.SyncCategories();
			this.SyncStudyItems();
		}

		private void SyncCategories()
		{
			Category cat = null;
			if(this.currentCategory == -1)
			{
				// With no saved category, the price list wins unless its selection is the first
				// item and the technical list has something past its first item selected; price 0
				// with technical 2 gives technical.
				if(this.PriceStudiesList.SelectedIndex > 0 || this.TechnicalStudiesList.SelectedIndex <= 0)
					cat = this.PriceStudies;
				else
					cat = this.TechnicalStudies;
			}
			else if(this.currentCategory < this.Categories.Count)
				cat = this.Categories[this.currentCategory];
			if(cat != null)
				this.SetCurrentCategory(cat);
		}

		private Category GetCategory(Mode category)
		{
			// Out-of-range Mode values give null rather than throwing.
			if(category < 0 || (int) category >= this.Categories.Count)
				return null;
			return this.Categories[(int) category];
		}

		private CategoryList GetCategoryList(Mode category)
		{
			Category cat = this.GetCategory(category);
			if(cat == null)
				return null;
			return (CategoryList) cat.Client;
		}

		/// <summary>
		/// Each of these properties casts a Mode value to an index into Categories, so it returns
		/// whatever category InitCategories added at that position.
		/// </summary>
		private CategoryList PriceStudiesList
		{
			get
			{
				return this.GetCategoryList(Mode.Fast);
			}
		}

		private CategoryList TechnicalStudiesList
		{
			get
			{
				return this.GetCategoryList(Mode.Normal);
			}
		}

		private Category PriceStudies
		{
			get
			{
				return this.GetCategory(Mode.Fast);
			}
		}

		private Category TechnicalStudies
		{
			get
			{
				return this.GetCategory(Mode.Normal);
			}
		}

		private CategoryList DrawingFeaturesList
		{
			get
			{
				return this.GetCategoryList(Mode.Slow);
			}
		}

		private Category DrawingFeatures
		{
			get
			{
				return this.GetCategory(Mode.Slow);
			}
		}

		private Category CurrentObjectCategory
		{
			get
			{
				return this.GetCategory(Mode.Off);
			}
		}

		private bool IsCategoryList(Category c)
		{
			if(c == null)
				return false;
			return c.Client is CategoryList;
		}

		/// <summary>
		/// Updates checkmarks and names of existing items from the chart's studies, appending items
		/// for extra static or moving average studies.
		/// </summary>
		private void SyncStudyItems()
		{
			if(!this.IsAttached)
				return;
			CategoryList prices = this.PriceStudiesList;
			CategoryList technical = this.TechnicalStudiesList;
			if(prices == null && technical == null)
				return;
			int priceExtra = 0, technicalExtra = 0;
			foreach(Study s in this.fin.Gallery.Analytical.Studies)
			{
				// Skips a study whose matching list does not exist.
				if(s.IsPriceStudy ? prices == null : technical == null)
					continue;
				System.Type type = s.GetType();
				CategoryItem item;
				if(type == typeof(StaticStudy) || type == typeof(SimpleMovingAverage))
				{
					CategoryList list = s.IsPriceStudy ? prices : technical;
					// Extra items are numbered after each list's fixed configurators: price slots
					// start at EndPricesStudy, technical ones at Types.Length - EndPricesStudy,
					// the fixed technical count, and each extra study advances its own counter.
					int at = s.IsPriceStudy ? StudiesList.EndPricesStudy + priceExtra++ : StudiesList.Types.Length - StudiesList.EndPricesStudy + technicalExtra++;
					// A slot equal to the item count is past the end, so a new configurator is
					// appended before it is read.
					if(at == list.Items.Count)
						list.Items.Add(this.CreateStudyConfigurator(type));
					item = list.Items[at];
					((StudyItem) item).SetStudy(s);
				}
				else
				{
					int index = StudiesList.StudyIndex(type);
					if(index < 0)
						continue;
					// StudyIndex is a position in StudiesList.Types; positions at or past
					// EndPricesStudy are shifted into the technical list, so with EndPricesStudy 5
					// index 7 maps to technical item 2.
					if(index >= StudiesList.EndPricesStudy)
						item = technical.Items[index - StudiesList.EndPricesStudy];
					else
						item = prices.Items[index];
				}
				item.Checked = s.Visible;
				// Only changed names are assigned.
				if(item.Text != s.Name)
					item.Text = s.Name;
			}
		}

		private void Init()
		{
            try
            {
                // The outcome of this demand decides whether the property grid category is created
                // and fed.
                System.Security.Permissions.SecurityPermission permission = new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode);
                permission.Demand();
            }
            catch
            {
                this.propertyGridSupported = false;
            }
			// Teardown must precede the rebuild because categories are appended, and the handler
			// is re-added after it.
			this.TerminateImages();
			this.InitImages();
			this.InitCategories();
			this.Click += new CategoryEventHandler(this.OnClick);
		}

		internal void RefreshStudyItems()
		{
			this.SyncStudyItems();
		}

		internal CategoryItem GetCategoryItem(int index)
		{
			// The index is not range checked against the selected list.
			if(!this.IsCategoryList(this.SelectedCategory))
				return null;
			return ((CategoryList) this.SelectedCategory.Client).Items[index];
		}

		private PropertyGridContainer CreatePropertyGridContainer()
		{
			PropertyGridContainer container = new PropertyGridContainer();
            System.Windows.Forms.PropertyGrid grid=container.PropertyGrid;
			grid.ToolbarVisible = false;
			grid.ViewBackColor = this.Colors.Face;
			grid.CommandsVisibleIfAvailable = false;
			grid.HelpVisible = false;
            // NoSort keeps properties in their declared order.
            grid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			return container;
		}

		/// <summary>
		/// Created on first use and reused for the life of the bar.
		/// </summary>
		private PropertyGridContainer PropertyGridContainer
		{
			get
			{
				if(this.pgContainer == null)
					this.pgContainer = this.CreatePropertyGridContainer();
				return this.pgContainer;
			}
		}

		private void ConfigureObject(Study study)
		{
			this.CurrentObjectCategory.Text = study.Name;
			this.SetConfigurableObject(study);
		}

		private void ConfigureObject(DrawingFeature df)
		{
			this.CurrentObjectCategory.Text = df.Name;
			this.SetConfigurableObject(df);
		}

		private void ConfigureItem(CategoryItem item)
		{
			if(item is StudyItem)
			{
				this.ConfigureItem((StudyItem) item);
				return;
			}
			if(item is DrawingFeatureItem)
			{
				this.ConfigureItem((DrawingFeatureItem) item);
				return;
			}
			// Any other item, including null, reaches the separator overload, which clears the
			// grid and the category caption.
			this.ConfigureItem((SeparatorCategoryItem) item);
		}

		private void ConfigureItem(StudyItem item)
		{
			if(item != null)
			{
				this.ConfigureObject(item.GetStudy());
			}
		}

		private void ConfigureItem(Category category)
		{
			// Category clients are cast to CategoryList; a category without a selection configures
			// nothing.
			if(category.Client == null)
			{
				return;
			}
			CategoryList list = (CategoryList) category.Client;
			if(list.SelectedIndex == -1)
				return;
			this.ConfigureItem(list.Items[list.SelectedIndex]);
		}

		private void ConfigureItem(DrawingFeatureItem dfi)
		{
			if(dfi != null)
			{
				this.ConfigureObject(dfi.GetFeature());
			}
		}

		private void ConfigureItem(SeparatorCategoryItem separator)
		{
			this.CurrentObjectCategory.Text = string.Empty;
			this.SetConfigurableObject(null);
		}

		private void SetSelectedObject(object o)
		{
			this.PropertyGridContainer.PropertyGrid.SelectedObject = o;
		}

        private void SetConfigurableObject(object o)
        {
            Category c = this.CurrentObjectCategory;
            // The grid receives the object before the type check, so a volume or unknown study is
            // still its selected object while the category is hidden.
            if (this.propertyGridSupported)
                this.SetSelectedObject(o);
            if (o is Study)
            {
                AnalyticalStudy type = StudiesList.GetStudyAttribute(o as Study).StudyType;
                if (type == AnalyticalStudy.Volume || type == AnalyticalStudy.Unknown)
                    o = null;
            }
            // A null object hides the category; a non-null one shows and activates it only when
            // propertyGridInitialized is set.
            if (o == null)
            {
                if (c.Visible)
                {
                    this.propertyGridInitialized = true;
                    c.Visible = false;
                }
                return;
            }
            if (this.propertyGridInitialized)
            {
                c.Visible = true;
                c.Active = true;
            }
        }

		/// <summary>
		/// Adds the property grid category last, outside any group, visible and active only when
		/// the grid is supported; unsupported setups get a category with no client.
		/// </summary>
		private void InitAuxiliaryCategories()
		{
			Category c = this.Categories.Add();
			c.Visible = this.propertyGridSupported;
			if(this.propertyGridSupported)
			{
				c.Active = true;
				this.propertyGridInitialized = true;
			}
			c.Group = (-1);
			if(this.propertyGridSupported)
			{
				c.Client = new CategoryClientControlHost(this.PropertyGridContainer);
			}
		}

		internal void RefreshPropertyGrid()
		{
			// Does nothing until the grid has been created.
			if(this.pgContainer != null)
				this.pgContainer.PropertyGrid.Refresh();
		}

		private CategoryList CreateDrawingFeaturesList()
		{
			CategoryList cl = this.CreateList();
			// Index 0 of the drawing features list is always this header item; features start at
			// 1, which FindDrawingFeature and ClearDrawingFeatures rely on.
			SeparatorCategoryItem separator = new SeparatorCategoryItem(this);
			separator.Text = ((IResourceProvider) this.fin).GetString("Configure_Drawing_Features");
			cl.Items.Add(separator);
			separator.SetPaintFlag(true);
			foreach(DrawingFeature df in this.fin.Gallery.Analytical.Drawings)
			{
				cl.Items.Add(this.CreateDrawingFeatureConfigurator(df));
			}
			// Selects the first feature if there is one, otherwise the header.
			cl.SelectedIndex = cl.Items.Count > 1 ? 1 : 0;
			return cl;
		}

		internal void ClearDrawingFeatures()
		{
			CategoryItems items = this.DrawingFeaturesList.Items;
			// Stops at index 1 so the header survives.
			for(int i=items.Count-1; i>0; i--)
				items.RemoveAt(i);
			this.DrawingFeaturesList.SelectedIndex = 0;
			this.SetConfigurableObject(null);
			this.Refresh();
		}

		internal void RemoveDrawingFeature(DrawingFeature df)
		{
            CategoryList dfl = this.DrawingFeaturesList;
            int index = this.FindDrawingFeature(df);
			if(index == -1)
			{
				return;
			}
			dfl.Items.RemoveAt(index);
			// Removing the last item moves the selection to the new last one; with the header plus
			// 3 features, removing index 3 selects 2, and removing the only feature selects the
			// header.
			if(index >= dfl.Items.Count)
			{
				dfl.SelectedIndex = dfl.Items.Count - 1;
			}
			if(dfl.SelectedIndex == -1)
			{
				this.SetConfigurableObject(null);
			}
			else
			{
				this.ConfigureItem(dfl.Items[dfl.SelectedIndex]);
			}
            this.Refresh();
		}

		internal void AddDrawingFeature(DrawingFeature df)
		{
			CategoryList dfl = this.DrawingFeaturesList;
			dfl.Items.Add(this.CreateDrawingFeatureConfigurator(df));
			dfl.SelectedIndex = dfl.Items.Count - 1;
			// The bar switches to the drawing features category only while visible; otherwise only
			// the list selection changes.
			if(this.Visible)
			{
				this.SetCurrentCategory(this.DrawingFeatures);
				this.Refresh();
			}
		}

		internal void ShowDrawingFeature(DrawingFeature df)
		{
			if(!this.Visible)
			{
				// Going through Visible relays out the Analytical chart as well.
				this.Visible = true;
			}
			int index = this.FindDrawingFeature(df);
			if(index == -1)
			{
				return;
			}
			this.DrawingFeaturesList.SelectedIndex = index;
			this.SetCurrentCategory(this.DrawingFeatures);
			this.Refresh();
		}

		/// <summary>
		/// Clears only the checkmark; the feature's own Visible flag is not touched.
		/// </summary>
		internal void UncheckDrawingFeature(DrawingFeature df)
		{
			CategoryList dfl = this.DrawingFeaturesList;
			int index = this.FindDrawingFeature(df);
			if(index == -1)
			{
				return;
			}
			(dfl.Items[index] as DrawingFeatureItem).Checked = false;
			this.Refresh();
		}

		private int FindDrawingFeature(DrawingFeature df)
		{
			CategoryItems items = this.DrawingFeaturesList.Items;
			for(int i=1; i<items.Count; i++)
			{
				if((items[i] as DrawingFeatureItem).GetFeature() == df)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Gets overridable default visibility state.
		/// </summary>
		protected override bool DefaultVisible
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets overridable default dock area.
		/// </summary>
		protected override DockArea DefaultDock
		{
			get
			{
				return DockArea.Right;
			}
		}
	}
}
