/*
 * Base for the elements of a panel's tree, each holding child devices and lists of validation
 * messages keyed by property name. AddError and ClearErrors edit those lists and then publish a
 * new dictionary, so bindings that read PropertyErrors by key see the change. SetParentError
 * climbs from a device through SublineRootElement, adding or removing the general child-error
 * message on each ancestor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Calculator.Common.Items;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace Calculator.Models.Base;

/// <summary>
/// Элемент ЦБ: линия или устройство, с дочерними устройствами и ошибками проверки.
/// </summary>
public abstract partial class PanelChild : ObservableObject
{
    public abstract string NameString { get; }

    public abstract bool HasChildren { get; }

    public virtual bool ShowPanelSettings => false;

    [ObservableProperty]
    private ObservableCollection<Device> children = [];

    [JsonIgnore]
    public Dictionary<string, List<string>> PropertyErrors { get; private set; } = [];

    public void AddError(string propertyName, string error)
    {
        // The first error for a property creates and stores its list, which the add below fills.
        if (!PropertyErrors.TryGetValue(propertyName, out var errors))
        {
            PropertyErrors[propertyName] = errors = [];
        }

        // A repeated message changes nothing and raises no notification.
        if (errors.Contains(error))
        {
            return;
        }

        errors.Add(error);
        OnPropertyErrorsChanged();
    }

    public void ClearErrors(string propertyName)
    {
        if (PropertyErrors.Remove(propertyName))
        {
            OnPropertyErrorsChanged();
        }
    }

    /// <summary>
    /// Отдаёт привязкам новый словарь ошибок, чтобы они перечитали его по ключам.
    /// </summary>
    private void OnPropertyErrorsChanged()
    {
        PropertyErrors = new Dictionary<string, List<string>>(PropertyErrors);
        OnPropertyChanged(nameof(PropertyErrors));
    }

    /// <summary>
    /// Отмечает родителя устройства, пока у его дочерних элементов есть ошибки.
    /// </summary>
    public void SetParentError()
    {
        // Only a device with a parent goes on, so the climb ends at the first element that is not
        // such a device.
        if (this is not Device { SublineRootElement: { } parent })
        {
            return;
        }

        if (parent.Children.Any(child => child.PropertyErrors.Count > 0))
        {
            parent.AddError(nameof(NameString), ValidationErrorTextLines.GeneralChildrenElementError);
        }
        else if (parent.PropertyErrors.TryGetValue(nameof(NameString), out var errors) &&
                 errors.Remove(ValidationErrorTextLines.GeneralChildrenElementError))
        {
            // Dropping the emptied key leaves Count at 0 on a parent with no other errors, which
            // lets the next step up clear its own mark.
            if (errors.Count == 0)
            {
                parent.PropertyErrors.Remove(nameof(NameString));
            }

            parent.OnPropertyErrorsChanged();
        }

        parent.SetParentError();
    }
}
