/*
 * Binds the financial chart's commands into a host command collection and routes the chart's
 * command events to analytical actions. Attach merges a block of commands from the "Commands"
 * resource set, refreshes their states, swaps in a financial toolbar layout, drops some
 * sub-commands and subscribes to the chart's internal command event. Detach undoes this in
 * reverse. Merged command ids are offsets from commandBase, so ToCommandId and ToFinCommandId only
 * give meaningful results between a merge and the next Detach. Each method that changes commands
 * saves IgnoreDirty, sets it to true and restores the saved value afterwards, so nested calls keep
 * the caller's setting.
 */
using System;
using System.Collections;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System.Resources;
using DravoTec.WinForms.Financial.Internal;

namespace DravoTec.WinForms.Financial
{
	internal class FinancialCommandBinder
	{
		/// <summary>
		/// Host collection the commands were merged into; null means not attached, which is why
		/// Attach returns early when it is already set.
		/// </summary>
		internal CommandCollection commands;

		internal Financial financial;

		/// <summary>
		/// First command id of the merged block; 0 means nothing is merged yet, and Detach resets
		/// it to 0 so the next Attach merges again.
		/// </summary>
		private int commandBase;

		/// <summary>
		/// Set by Attach and used by Detach as its only marker that there is something to undo.
		/// </summary>
		internal IContainerX container = null;

		/// <summary>
		/// Toolbar command ids captured before the financial layout is installed, so Detach can put
		/// the previous toolbar back.
		/// </summary>
		private int[] savedToolBarCommands;

		/// <summary>
		/// One delegate instance, so the handler that Attach subscribes is the same one that Detach
		/// removes.
		/// </summary>
		private CommandUIEventHandler commandHandler;

		public FinancialCommandBinder()
		{
			// The drawing-type table is shared and only built by the first binder that finds it
			// unset; later binders reuse it.
			if (SharedState.GetDrawingTypes() == null)
			{
				Hashtable drawingTypes = new Hashtable();
				drawingTypes.Add(FinCommandID.GannFan, typeof(GannFan));
				drawingTypes.Add(FinCommandID.FibArc, typeof(FibonacciArcs));
				drawingTypes.Add(FinCommandID.FibFan, typeof(FibonacciFan));
				drawingTypes.Add(FinCommandID.FibRetracements, typeof(FibonacciRetracement));
				drawingTypes.Add(FinCommandID.FibTimeZone, typeof(FibonacciTimeZones));
				drawingTypes.Add(FinCommandID.MidPointTirone, typeof(MidpointTironeLevels));
				drawingTypes.Add(FinCommandID.MeanTirone, typeof(MeanTironeLevels));
				drawingTypes.Add(FinCommandID.ResistanceLines, typeof(SpeedResistanceLines));
				drawingTypes.Add(FinCommandID.QuadLines, typeof(QuadrantLines));
				drawingTypes.Add(FinCommandID.TrendLine, typeof(TrendLine));
				SharedState.SetDrawingTypes(drawingTypes);
			}
			// Maps each study kind to its toggle command, so UpdateCommandStates can go from a
			// study to the command that represents it.
			this.studyCommandMap.Add(AnalyticalStudy.SimpleMovingAverage10, FinCommandID.SimpleMovingAverage10);
			this.studyCommandMap.Add(AnalyticalStudy.SimpleMovingAverage50, FinCommandID.SimpleMovingAverage50);
			this.studyCommandMap.Add(AnalyticalStudy.SimpleMovingAverage200, FinCommandID.SimpleMovingAverage200);
			this.studyCommandMap.Add(AnalyticalStudy.BollingerBands, FinCommandID.BollingerBands);
			this.studyCommandMap.Add(AnalyticalStudy.Envelopes, FinCommandID.Envelopes);
			this.studyCommandMap.Add(AnalyticalStudy.Volume, FinCommandID.Volume);
			this.studyCommandMap.Add(AnalyticalStudy.OnBalanceVolume, FinCommandID.OnBalanceVolume);
			this.studyCommandMap.Add(AnalyticalStudy.MoneyFlowIndex, FinCommandID.MoneyFlowIndex);
			this.studyCommandMap.Add(AnalyticalStudy.MACD, FinCommandID.MACD);
			this.studyCommandMap.Add(AnalyticalStudy.RelativeStrengthIndex, FinCommandID.RelativeStrengthIndex);
			this.commandHandler = new CommandUIEventHandler(this.HandleCommandUi);
		}

		/// <summary>
		/// Only drops the reference; nothing is removed from the collection and the event handler
		/// stays subscribed.
		/// </summary>
		internal void ReleaseCommands() {
			if (commands != null) {
				commands = null;
			}
		}

		internal void SetFinancial(Financial financial) {
			this.financial = financial;
		}

		internal void Detach()
		{
			if (container != null)
			{
				// Removal runs from the last drawing-feature line-style id down to FirstCommand,
				// going through the merged block from its end back to its start.
				ICommandCollection commandCollection = container.Commands as ICommandCollection;
				bool ignoreDirty = commandCollection.IgnoreDirty;
				commandCollection.IgnoreDirty = true;
				for (FinCommandID finCommandID = FinCommandID.DrawingFeatureLineStyleDashDotDot; finCommandID >= FinCommandID.FirstCommand; finCommandID--)
				{
					commandCollection.Remove(this.ToCommandId(finCommandID));
				}
				((IToolBar)this.financial.Chart.ToolBar).Init(this.savedToolBarCommands);
				commandCollection.IgnoreDirty = ignoreDirty;
				this.isAttached = false;
				this.financial.Chart.InternalCommand -= this.commandHandler;
				// Clearing commandBase here is what lets a later MergeCommands merge a fresh
				// block.
				this.commandBase = 0;
				this.commands = null;
				this.container = null;
			}
		}

		/// <summary>
		/// Does nothing if already attached or if either argument is null. financial and commands
		/// must be assigned before Initialize, because MergeCommands reads this.commands and the
		/// later steps need the resulting commandBase.
		/// </summary>
		internal void Attach(Financial financial, CommandCollection commandCollection)
		{
			if (this.commands != null || commandCollection == null || financial == null)
			{
				return;
			}
			this.financial = financial;
			this.commands = commandCollection;
			this.Initialize(financial);
			IContainerX core = financial.Core;
			// isAttached becomes true only when bit value 4 of the core's flags is clear;
			// container is stored either way, so Detach still runs.
			if ((core.Flags & 4) == 0)
			{
				this.isAttached = true;
			}
			this.container = core;
			// Runs after Initialize, so the sub-commands it removes are gone from the collection
			// after the merge.
			this.RemoveUnsupportedCommands();
			this.financial.Chart.InternalCommand += this.commandHandler;
		}

		/// <summary>
		/// The order matters: ToCommandId is meaningless until MergeCommands has set commandBase,
		/// and both UpdateCommandStates and InitializeToolBar depend on it.
		/// </summary>
		private void Initialize(Financial financial)
		{
			if (financial == null)
			{
				return;
			}
			this.MergeCommands(financial);
			this.UpdateCommandStates();
			this.InitializeToolBar((IToolBar)financial.Chart.ToolBar);
		}

		private void MergeCommands(Financial financial)
		{
			// Guarded so that a second Initialize without a Detach does not merge the same
			// commands twice.
			if (this.commandBase == 0)
			{
				ICommandCollection commandCollection = this.commands;
				bool ignoreDirty = commandCollection.IgnoreDirty;
				commandCollection.IgnoreDirty = true;
				System.Resources.ResourceSet resourceSet = financial.Resources.LoadExecutingResourceSet("Commands", null);
				int commandCount = 72;
				// Merge returns the id given to the first merged command; every FinCommandID is
				// later converted by offsetting from this base.
				this.commandBase = commandCollection.Merge(resourceSet, commandCount);
				commandCollection.IgnoreDirty = ignoreDirty;
			}
		}

		private void InitializeToolBar(IToolBar toolBar)
		{
			// Copies the current toolbar's command ids in item order before anything is replaced.
			ICollection items = toolBar.Items;
			this.savedToolBarCommands = new int[items.Count];
			int index = 0;
			IEnumerator enumerator = items.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ToolBarItem item = (ToolBarItem)enumerator.Current;
					this.savedToolBarCommands[index++] = item.CommandId;
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			// Fixed toolbar layout; the zero entries are placeholders that are filled with merged
			// ids below, because those ids are only known once commandBase is set.
			int[] toolBarCommands = new int[]
			{
				29513,
				29457,
				29442,
				-1,
				29467,
				29517,
				29518,
				-1,
				29522,
				29453,
				29456,
				-1,
				0,
				0,
				29558,
				0,
				0,
				0
			};
			// Slots 12, 13, 15, 16 and 17 receive merged commands, while slot 14 keeps its fixed
			// id.
			toolBarCommands[12] = this.ToCommandId(FinCommandID.ShowPricesAs);
			toolBarCommands[13] = this.ToCommandId(FinCommandID.Studies);
			toolBarCommands[15] = this.ToCommandId(FinCommandID.ZoomIn);
			toolBarCommands[16] = this.ToCommandId(FinCommandID.DrawingFeatures);
			toolBarCommands[17] = this.ToCommandId(FinCommandID.Legend);
			toolBar.Init(toolBarCommands);
		}

		private void RemoveUnsupportedCommands()
		{
			if (this.commands != null)
			{
				ICommandCollection commandCollection = this.commands;
				bool ignoreDirty = commandCollection.IgnoreDirty;
				commandCollection.IgnoreDirty = true;
				// Strips the listed sub-command ids from this one command; an id that is not
				// present is skipped, since RemoveSubCommand only removes what IndexOf finds.
				Command command = this.commands[29467];
				this.RemoveSubCommand(command, (CommandId)29481);
				this.RemoveSubCommand(command, (CommandId)29482);
				this.RemoveSubCommand(command, (CommandId)29483);
				this.RemoveSubCommand(command, (CommandId)29484);
				this.RemoveSubCommand(command, (CommandId)29485);
				this.RemoveSubCommand(command, (CommandId)29486);
				this.RemoveSubCommand(command, (CommandId)29487);
				this.RemoveSubCommand(command, (CommandId)29488);
				this.RemoveSubCommand(command, (CommandId)29489);
				this.RemoveSubCommand(command, (CommandId)29490);
				this.RemoveSubCommand(command, (CommandId)29491);
				this.RemoveSubCommand(command, (CommandId)29492);
				this.RemoveSubCommand(command, (CommandId)29493);
				this.RemoveSubCommand(command, (CommandId)29494);
				this.RemoveSubCommand(command, (CommandId)29495);
				this.RemoveSubCommand(command, (CommandId)29496);
				this.RemoveSubCommand(command, (CommandId)29497);
				this.RemoveSubCommand(command, (CommandId)29498);
				this.RemoveSubCommand(command, (CommandId)29499);
				this.RemoveSubCommand(command, (CommandId)29500);
				commandCollection.IgnoreDirty = ignoreDirty;
			}
		}

		internal int RemoveSubCommand(Command command, FinCommandID finCommandID)
		{
			return this.RemoveSubCommand(command, (CommandId)this.ToCommandId(finCommandID));
		}

		/// <summary>
		/// Returns the index the sub-command had before removal, or -1 when it was not in the list
		/// and nothing changed.
		/// </summary>
		internal int RemoveSubCommand(Command command, CommandId commandId)
		{
			int index = command.SubCommands.IndexOf((int)commandId);
			if (index != -1)
			{
				command.SubCommands.RemoveAt(index);
			}
			return index;
		}

		/// <summary>
		/// Enables or disables only the four top-level financial commands that InitializeToolBar
		/// places on the toolbar.
		/// </summary>
		internal void SetCommandsEnabled(bool enabled)
		{
			if (this.commands != null)
			{
				ICommandCollection commandCollection = this.commands;
				bool ignoreDirty = commandCollection.IgnoreDirty;
				commandCollection.IgnoreDirty = true;
				this.commands[this.ToCommandId(FinCommandID.ShowPricesAs)].Enabled = enabled;
				this.commands[this.ToCommandId(FinCommandID.Studies)].Enabled = enabled;
				this.commands[this.ToCommandId(FinCommandID.DrawingFeatures)].Enabled = enabled;
				this.commands[this.ToCommandId(FinCommandID.Legend)].Enabled = enabled;
				commandCollection.IgnoreDirty = ignoreDirty;
			}
		}

		internal void HandleCommandUi(object sender, CommandUIEventArgs args)
		{
			AnalyticalStudy analyticalStudy = AnalyticalStudy.Unknown;
			Analytical analytical = this.financial.Gallery.Analytical;
			// The host reports raw command ids; converting them back with commandBase lets the
			// switch compare against FinCommandID values.
			FinCommandID finCommandID = this.ToFinCommandId(args.CommandId);
			switch (finCommandID)
			{
			case FinCommandID.ShowPricesAs:
				// Here the sub-command id is converted by subtracting commandBase, and the result
				// is cast to a PriceDisplay.
				analytical.PriceDisplay = (PriceDisplay)(args.SubCommandId - this.commandBase);
				return;
			case FinCommandID.Line:
				// For Line the sub-command id is not offset by commandBase; the price display is
				// one more than the sub-command id.
				analytical.PriceDisplay = (PriceDisplay)(1 + args.SubCommandId);
				return;
			// Study cases only record which study was chosen and break out to the toggle logic
			// after the switch, while every other case returns.
			case FinCommandID.SimpleMovingAverage10:
				analyticalStudy = AnalyticalStudy.SimpleMovingAverage10;
				break;
			case FinCommandID.SimpleMovingAverage50:
				analyticalStudy = AnalyticalStudy.SimpleMovingAverage50;
				break;
			case FinCommandID.SimpleMovingAverage200:
				analyticalStudy = AnalyticalStudy.SimpleMovingAverage200;
				break;
			case FinCommandID.BollingerBands:
				analyticalStudy = AnalyticalStudy.BollingerBands;
				break;
			case FinCommandID.Envelopes:
				analyticalStudy = AnalyticalStudy.Envelopes;
				break;
			case FinCommandID.Volume:
				analyticalStudy = AnalyticalStudy.Volume;
				break;
			case FinCommandID.OnBalanceVolume:
				analyticalStudy = AnalyticalStudy.OnBalanceVolume;
				break;
			case FinCommandID.MoneyFlowIndex:
				analyticalStudy = AnalyticalStudy.MoneyFlowIndex;
				break;
			case FinCommandID.MACD:
				analyticalStudy = AnalyticalStudy.MACD;
				break;
			case FinCommandID.RelativeStrengthIndex:
				analyticalStudy = AnalyticalStudy.RelativeStrengthIndex;
				break;
			case FinCommandID.GannFan:
			case FinCommandID.FibArc:
			case FinCommandID.FibFan:
			case FinCommandID.FibRetracements:
			case FinCommandID.FibTimeZone:
			case FinCommandID.MidPointTirone:
			case FinCommandID.MeanTirone:
			case FinCommandID.ResistanceLines:
			case FinCommandID.QuadLines:
			case FinCommandID.TrendLine:
				// Picking a drawing feature switches interaction to Secondary so the next chart
				// input places that feature.
				this.financial.InteractionKind = SeriesKind.Secondary;
				analytical.SelectedDrawingFeature = finCommandID;
				return;
			case FinCommandID.AddGannFan:
			case FinCommandID.AddFibArc:
			case FinCommandID.AddFibFan:
			case FinCommandID.AddFibRetracements:
			case FinCommandID.AddFibTimeZone:
			case FinCommandID.AddMidPointTirone:
			case FinCommandID.AddMeanTirone:
			case FinCommandID.AddResistanceLines:
			case FinCommandID.AddQuadLines:
			case FinCommandID.AddTrendLine:
				// Each Add case sits directly after its feature in the enum, so decrementing by
				// one yields the feature itself, for example AddFibFan becomes FibFan.
				finCommandID--;
				this.financial.InteractionKind = SeriesKind.Secondary;
				analytical.SelectedDrawingFeature = finCommandID;
				return;
			case FinCommandID.RemoveAllGannFan:
			case FinCommandID.RemoveAllFibArc:
			case FinCommandID.RemoveAllFibFan:
			case FinCommandID.RemoveAllFibRetracements:
			case FinCommandID.RemoveAllFibTimeZone:
			case FinCommandID.RemoveAllMidPointTirone:
			case FinCommandID.RemoveAllMeanTirone:
			case FinCommandID.RemoveAllResistanceLines:
			case FinCommandID.RemoveAllQuadLines:
			case FinCommandID.RemoveAllTrendLine:
				// Each RemoveAll case is two enum values after its feature, so subtracting 2 gives
				// the feature; the same offset of 2 in raw command ids addresses that feature's
				// command, whose sub-command list is then emptied.
				analytical.RemoveDrawingsByType(finCommandID - 2);
				this.commands[args.CommandId - 2].SubCommands.Clear();
				return;
			case FinCommandID.RemoveAllDrawingFeatures:
				// Interaction goes back to Primary, all drawings are cleared and the sub-command
				// list of each of the ten feature commands is emptied.
				this.financial.InteractionKind = SeriesKind.Primary;
				analytical.ClearDrawings();
				this.commands[this.ToCommandId(FinCommandID.GannFan)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.FibArc)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.FibFan)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.FibRetracements)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.FibTimeZone)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.MidPointTirone)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.MeanTirone)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.ResistanceLines)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.QuadLines)].SubCommands.Clear();
				this.commands[this.ToCommandId(FinCommandID.TrendLine)].SubCommands.Clear();
				return;
			case FinCommandID.Legend:
				// Flips the legend box visibility, then refreshes command states so the Legend
				// check mark is recomputed.
				analytical.LegendBox.Visible = !analytical.LegendBox.Visible;
				this.UpdateCommandStates();
				return;
			case FinCommandID.ZoomIn:
				// Acts as a toggle: if zoomed or already in Tertiary mode, the gallery is told the
				// series changed and interaction returns to Primary; otherwise Tertiary mode
				// starts.
				if (this.financial.IsZoomed || this.financial.InteractionKind == SeriesKind.Tertiary)
				{
					((FinancialGallery)this.financial.Chart.GalleryAttributes).OnSeriesChanged();
					this.financial.InteractionKind = SeriesKind.Primary;
				}
				else
				{
					this.financial.InteractionKind = SeriesKind.Tertiary;
				}
				this.UpdateCommandStates();
				return;
			default:
				return;
			}
			// Toggles the first existing study of the chosen kind and returns; a new study of that
			// kind is added only when no existing study matches.
			if (AnalyticalStudy.Unknown != analyticalStudy)
			{
				IEnumerator enumerator = analytical.Studies.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Study study = (Study)enumerator.Current;
						if (StudiesList.GetStudyAttribute(study).StudyType == analyticalStudy)
						{
							study.Visible = !study.Visible;
							return;
						}
					}
				}
				finally
				{
					IDisposable disposable;
					if ((disposable = (enumerator as IDisposable)) != null)
					{
						disposable.Dispose();
					}
				}
				analytical.Studies.Add(analyticalStudy);
			}
		}

		internal FinCommandID ToFinCommandId(int commandId)
		{
			// Inverse of ToCommandId. With a commandBase of 40000, raw id 40003 maps to
			// FirstCommand + 3.
			return (FinCommandID)(commandId - this.commandBase + (int)FinCommandID.FirstCommand);
		}

		internal int ToCommandId(FinCommandID finCommandID)
		{
			// FirstCommand maps to commandBase and later enum values follow it in order, so
			// FirstCommand + 3 becomes commandBase + 3.
			return this.commandBase + (int)finCommandID - (int)FinCommandID.FirstCommand;
		}

		/// <summary>
		/// Returns null before any merge or when the computed id is negative, instead of indexing
		/// the collection.
		/// </summary>
		internal Command GetCommand(FinCommandID finCommandID)
		{
			if (this.commands == null)
			{
				return null;
			}
			int commandId = this.ToCommandId(finCommandID);
			if (commandId < 0)
			{
				return null;
			}
			return this.commands[commandId];
		}

		internal void UpdateCommandStates()  {
			if (this.financial != null && this.commands != null)
			{
				ICommandCollection commandCollection = this.commands;
				bool ignoreDirty = commandCollection.IgnoreDirty;
				commandCollection.IgnoreDirty = true;
				// Only the command that matches the current price display gets Checked set to
				// true; None and Close share the Line command.
				switch (this.financial.Gallery.Analytical.PriceDisplay)
				{
				case PriceDisplay.None:
				case PriceDisplay.Close:
					this.commands[this.ToCommandId(FinCommandID.Line)].Checked = true;
					break;
				case PriceDisplay.HighLowClose:
					this.commands[this.ToCommandId(FinCommandID.HiLowClose)].Checked = true;
					break;
				case PriceDisplay.OpenHighLowClose:
					this.commands[this.ToCommandId(FinCommandID.OpenHiLowClose)].Checked = true;
					break;
				case PriceDisplay.CandleStick:
					this.commands[this.ToCommandId(FinCommandID.CandleStick)].Checked = true;
					break;
				}
				// Enabled states are recomputed only while the analytical gallery is current.
				if (this.financial.Gallery.Current == Galleries.Gallery.Analytical)
				{
					DataBindingSettings dataBindingSettings = this.financial.DataBindingSettings;
					// Each price style requires the data of the simpler one before it: Line needs
					// close data, HiLowClose also needs high and low, OpenHiLowClose also needs
					// open, and CandleStick follows OpenHiLowClose. For example, close, high and
					// low without open enables Line and HiLowClose but disables the other two.
					this.commands[this.ToCommandId(FinCommandID.Line)].Enabled = dataBindingSettings.HasCloseSeriesData;
					this.commands[this.ToCommandId(FinCommandID.HiLowClose)].Enabled = (dataBindingSettings.HasHighSeriesData && dataBindingSettings.HasLowSeriesData && this.commands[this.ToCommandId(FinCommandID.Line)].Enabled);
					this.commands[this.ToCommandId(FinCommandID.OpenHiLowClose)].Enabled = (this.financial.DataBindingSettings.HasOpenSeriesData && this.commands[this.ToCommandId(FinCommandID.HiLowClose)].Enabled);
					this.commands[this.ToCommandId(FinCommandID.CandleStick)].Enabled = this.commands[this.ToCommandId(FinCommandID.OpenHiLowClose)].Enabled;
					// Only the study types listed in studyTypes are enabled or disabled from the
					// bound data; other study commands keep their Enabled value.
					Type[] types = FinancialCommandBinder.studyTypes;
					for (int i = 0; i < types.Length; i++)
					{
						Type type = types[i];
						StudyAttribute studyAttribute = StudiesList.GetStudyAttribute(type);
						// The Hashtable indexer returns null for a study kind with no mapped
						// command, and such kinds are skipped.
						object studyCommand = this.studyCommandMap[studyAttribute.StudyType];
						if (studyCommand != null)
						{
							this.commands[this.ToCommandId((FinCommandID)studyCommand)].Enabled = studyAttribute.IsGoodSourceData(dataBindingSettings);
						}
					}
					Analytical analytical = this.financial.Gallery.Analytical;
					IEnumerator enumerator = analytical.Studies.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							Study study = (Study)enumerator.Current;
							StudyAttribute studyAttribute = StudiesList.GetStudyAttribute(study);
							object studyCommand = this.studyCommandMap[studyAttribute.StudyType];
							if (studyCommand != null)
							{
								// The check mark mirrors study visibility only on enabled
								// commands, but the command text always takes the study's name.
								if (this.commands[this.ToCommandId((FinCommandID)studyCommand)].Enabled)
								{
									this.commands[this.ToCommandId((FinCommandID)studyCommand)].Checked = study.Visible;
								}
								this.commands[this.ToCommandId((FinCommandID)studyCommand)].Text = study.Name;
							}
						}
					}
					finally
					{
						IDisposable disposable;
						if ((disposable = (enumerator as IDisposable)) != null)
						{
							disposable.Dispose();
						}
					}
					this.commands[this.ToCommandId(FinCommandID.Legend)].Checked = analytical.IsAnalyticalCategoryBarVisible;
					this.commands[this.ToCommandId(FinCommandID.ZoomIn)].Checked = this.financial.IsZoomed;
				}
				commandCollection.IgnoreDirty = ignoreDirty;
				// Sends one change notification after all commands are updated, since IgnoreDirty
				// was set during the changes.
				commandCollection.OnCommandChange(null, -1, -1, -1, -1);
			}
		}

		/// <summary>
		/// Values are boxed FinCommandID entries keyed by AnalyticalStudy, filled in the
		/// constructor.
		/// </summary>
		internal Hashtable studyCommandMap = new Hashtable();

		/// <summary>
		/// Set by Attach only when the core flag bit is clear, and cleared by Detach.
		/// </summary>
		internal bool isAttached;

		/// <summary>
		/// Study types whose commands UpdateCommandStates enables according to whether the bound
		/// data suits them.
		/// </summary>
		internal static Type[] studyTypes = new Type[]
		{
			typeof(Volume),
			typeof(OnBalanceVolume),
			typeof(MoneyFlowIndex),
			typeof(MACD),
			typeof(RelativeStrengthIndex)
		};

		internal bool isInitialized;
	}
}
