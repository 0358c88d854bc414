global using ViewBase = Xceed.Wpf.DataGrid.Views.ViewBase;
