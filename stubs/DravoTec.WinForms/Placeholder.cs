// Stand-in for the chart core (DravoTec.WinForms): placeholder until the stand-in types land.
namespace DravoTec.WinForms
{
}
