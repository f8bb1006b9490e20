/*
 * Hosts the editor window: it loads a menu tree at startup, binds it to the grid, and routes the
 * Open, Save, Add and Delete commands to the view model. Add and Delete act on the item selected
 * in the tree view. Their CanExecute handlers keep them disabled when nothing is selected or, for
 * Delete, when the selection is the root. The customMenu field holds the root being edited, and
 * Load replaces it only after a file is read without error.
 */
using System;
using System.IO.Tools;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;

namespace TestContextMenuEditor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private ContextMenuStructureViewModel customMenu;
        private void Open(object sender, ExecutedRoutedEventArgs e)
        {
            this.Load();
        }
        private void Save(object sender, ExecutedRoutedEventArgs e)
        {
            this.Save();
        }

        private void Add(object sender, ExecutedRoutedEventArgs e)
        {
            (tview.SelectedValue as ContextMenuStructureViewModel).AddChild(new CustomMenuStructure("NewItem", 0));
        }
        private void Delete(object sender, ExecutedRoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure wanted to delete the selected item?", "Delete", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                (tview.SelectedValue as ContextMenuStructureViewModel).Remove();
            }
        }
        private void CanAdd(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both checks must pass so that the Add handler's cast has a selected item to work on.
            e.CanExecute = tview != null && tview.SelectedValue != null;
        }
        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            // Root wrappers have a null Parent, so the root can never be deleted.
            e.CanExecute = tview != null && tview.SelectedValue != null && (tview.SelectedValue as ContextMenuStructureViewModel).Parent != null;
        }

        public MainWindow()
        {
            InitializeComponent();
           this.Load();
        }
        public void Save()
        {
            var dlg = new SaveFileDialog
            {
                InitialDirectory = Environment.CurrentDirectory,
                Filter = "DataFile|*.dat"
            };

            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true goes on to write the
            // file.
            if (result != null && result.Value)
            {
                try
                {
                    ContextMenuStructureViewModel.Save(dlg.FileName, customMenu);  //We update the internal object in specified file
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Save");
                }
            }
        }

        public void Load()
        {

            var dlg = new OpenFileDialog
            {
                InitialDirectory = Environment.CurrentDirectory,
                Filter = "DataFile|*.dat"
            };
            // Stays empty when the dialog is cancelled at startup, which makes the view model's
            // Load return a new Root tree.
            string fileName = "";
            var result = dlg.ShowDialog();
            if (result != null && result.Value)
               fileName = dlg.FileName;
            else if (customMenu != null)
               return;  //Cancelled: keep the menu being edited
            try
            {
                customMenu = ContextMenuStructureViewModel.Load(fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Open");
                // At startup a failed read opens the dialog again through this same method; once a
                // menu exists, the current one is kept.
                if (customMenu == null)
                    this.Load();  //At start: ask again, cancelling gives a fresh menu
                return;
            }
            //Bind items read to our UI to be updated
            grid.DataContext = new System.Collections.ObjectModel.ObservableCollection<ContextMenuStructureViewModel>()
                { customMenu };
        }
    }
}
