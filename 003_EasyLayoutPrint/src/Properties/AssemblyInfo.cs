/*
 * Theme location: the default styles of the pages that set DefaultStyleKey are in
 * themes/generic.xaml of this assembly.
 */
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
