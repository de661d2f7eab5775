// Stand-in for the chart core (DravoTec.WinForms): enumerations of the chart model.
using System;

namespace DravoTec.WinForms
{
	public enum Gallery
	{
		Lines,
		Bar,
		Area,
		HighLow,
		OpenHighLowClose,
		Candlestick
	}

	public enum MarkerShape
	{
		Rect,
		Picture,
		UserPicture,
		Candle
	}

	[Flags]
	public enum AxisStyles
	{
		None = 0,
		Inverted = 1
	}

	public enum AxisPosition
	{
		Near,
		Far
	}

	public enum AxisFormat
	{
		Number,
		Percentage,
		Time
	}

	public enum ElementColor
	{
		ChartSeriesElem
	}

	public enum BorderEffect
	{
		None
	}
}

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ObjFlags
	{
		None = 0,
		NotPublished = 0x1,
		ShowWarning = 0x2,
		ShowError = 0x4,
		Sorted = 0x8,
		SuppressDefaultConstructorCheck = 0x10,
		Internals = 0x20,
		EmbeddedSerialization = 0x40,
		NoDefaultValue = 0x80,
		ReferencedObject = 0x100,
		Abstract = 0x200,
		Explicit = 0x400,
		Interface = 0x800,
		Optional = 0x1000,
		Serializable = 0x2000,
		NoDefAccess = 0x4000,
		AllowDelayedLoading = 0x8000
	}

	[Flags]
	public enum GalleryProp : uint
	{
		Style = 0x40,
		Financial = 0x1000,
		Smart = 0x2000,
		NoZoom = 0x10000,
		NoFlip = 0x800000,
		NotNewText = 0x80000000,
		DefaultItem = 0x8
	}

	public enum GalleryAttribute
	{
		OpenPropDesign,
		GalleryReset,
		GetGalleryBitmap,
		GetGalleryString,
		GetNumSeries,
		DynamicSeriesCount,
		SeriesTypeXAxis,
		ContourColor
	}

	[Flags]
	public enum ScaleFlags
	{
		AmbientPreserveSettings = 1
	}

	public enum RandomDataStyles
	{
		None
	}
}
