/*
 * Loads history records once, at construction, from UseDB.LoadHistory into Histories for binding.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EvvaRo.Models;
using EvvaRo.Repositories;

namespace EvvaRo.ViewModels
{
    public class TblMyHistoryViewModel : ObservableObject
    {
        public ObservableCollection<TblMyHistoryModel> Histories { get; } = new();

        public TblMyHistoryViewModel()
        {
            LoadHistories();
        }

        /// <summary>
        /// Clearing first keeps repeated loads from duplicating entries.
        /// </summary>
        private void LoadHistories()
        {
            var histories = UseDB.LoadHistory();
            Histories.Clear();
            foreach (var history in histories)
                Histories.Add(history);
        }
    }
}
