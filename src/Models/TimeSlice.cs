/*
 * Holds one time point for a file: the source path, a path tied to that time, and the time as a
 * number and as text. Each setter goes through SetProperty, which raises PropertyChanged only when
 * the value actually changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvvaRo.Models;

public class TimeSlice : INotifyPropertyChanged
{
    private string _s_OriginalPath;
    private string _s_TimePath;
    private double _d_Time;
    private string _s_Time;

    public string S_OriginalPath
    {
        get => _s_OriginalPath;
        set => SetProperty(ref _s_OriginalPath, value);
    }

    public string S_TimePath
    {
        get => _s_TimePath;
        set => SetProperty(ref _s_TimePath, value);
    }

    public double D_Time
    {
        get => _d_Time;
        set => SetProperty(ref _d_Time, value);
    }

    public string S_Time
    {
        get => _s_Time;
        set => SetProperty(ref _s_Time, value);
    }


    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Compares with object.Equals, and CallerMemberName supplies the property name. For example,
    /// setting D_Time from 1.5 to 1.5 raises nothing, while setting it to 2.0 stores the value and
    /// raises "D_Time".
    /// </summary>
    protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (!Equals(field, value))
        {
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
