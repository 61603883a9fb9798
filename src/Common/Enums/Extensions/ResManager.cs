/*
 * Holds the program's fixed Russian interface text as public static read-only string properties,
 * grouped by comments that name the window or feature showing them. Most are get-only
 * auto-properties set once by their initializers; a few use getter bodies that return a literal.
 * Several values are composite format strings with {0}, {1} or {2} placeholders, and some carry
 * units or fixed limits inside the text. Every property is public, static, parameterless and of
 * type string, which is the shape EnumHelper's resource lookup searches for, so a DisplayAttribute
 * naming this class as ResourceType can use any of them as its key.
 */
namespace Calculator.Assets.Languages
{
    /// <summary>
    /// Resource manager of translation.
    /// </summary>
    public static class ResManager
    {
        public static string Sure { get; } = "Ок";
        public static string Cancel { get; } = "Отмена";

        public static string Info { get; } = "Информация";

        public static string Number { get; } = "№П/П";

        public static string File { get; } = "Файл";
        public static string Open { get; } = "Открыть";
        public static string Save { get; } = "Сохранить";
        public static string Export { get; } = "Экспорт";
        public static string SaveAs { get; } = "Сохранить как...";
        public static string Exit { get; } = "Выход";

        public static string Add { get; } = "Добавить";
        public static string Remove { get; } = "Удалить";

        //PANEL PROJECT COLUMN NAMES
        public static string Name { get; } = "Название";
        /// <summary>
        /// Cables and CablesWindowTitle hold the same text but are separate properties, so editing
        /// one leaves the other as it is.
        /// </summary>
        public static string PanelDescription { get; } = "Описание ЦБ";
        public static string Cable { get; } = "Кабель";
        public static string Cables { get; } = "Кабели";
        public static string Update { get; } = "Обновить";
        //PANEL CABLE LINE COLUMN NAMES
        public static string TypeCable { get; } = "Тип кабеля";
        //PANEL CABLE LINE COLUMN NAMES

        //PANEL DEVICE COLUMN NAMES
        public static string Devices { get; } = "Устройства";
        public static string Device { get; } = "Устройство";
        public static string Count { get; } = "Количество";
        /// <summary>
        /// Device column headings put the unit inside the text (m, Ohm/m, Ohm), so a change of unit
        /// in the calculation has to be mirrored here by hand.
        /// </summary>
        public static string CableLength { get; } = "Длина кабеля между устр-ми, м";
        public static string TotalLengthCount { get; } = "Длина кабеля, м";
        public static string Resistivity { get; } = "Удельное R, Ом/м";
        public static string TotalResistance { get; } = "Сопротивление кабеля между устр-ми, Ом";
        public static string FullLineResistance { get; } = "Общее сопротивление в линии, Ом";
        public static string Type { get; } = "Тип";
        /// <summary>
        /// Current headings are in mA, matching CalcVoltage, which divides currents by 1000 to turn
        /// mA into amperes.
        /// </summary>
        public static string Consumption { get; } = "Ток потребления устр-м, (мА)";
        public static string ConsumptionNormal { get; } = "Ток потребления в “Дежурном режиме”, мА";
        public static string ConsumptionAlarm { get; } = "Ток потребления в “Тревожном режиме”, мА";
        public static string ConsumptionIKZ { get; } = "Ток потребления с учётом сработавшего ИКЗ, мА";
        public static string ConsumptionPanel { get; } = "Общий ток потребления в линии \"ША\", мА";
        public static string Voltage { get; } = "U АПС (В)";
        public static string IsLoop { get; } = "Кольцо";
        public static string TotalLength { get; } = "Общая длина кабеля до устр-ва, м";
        /// <summary>
        /// The Full forms need three format arguments ({0}, {1}, {2}) and the Short forms need one;
        /// formatting a Full form with fewer arguments throws FormatException. The current forms
        /// start with a space and the resistance forms do not, so that space appears in the output.
        /// </summary>
        public static string LineIValueFull { get; } = " {0}({1}/{2}) мА";
        public static string LineIValueShort { get; } = " {0} мА";
        public static string LineRValueFull { get; } = "{0}({1}/{2}) Ом";
        public static string LineRValueShort { get; } = "{0} Ом";
        /// <summary>
        /// Short labels for the three operating modes that are named in full in the consumption
        /// headings above.
        /// </summary>
        public static string Norm { get; } = "Деж. реж.";
        public static string Alarm { get; } = "Трев. реж.";
        public static string ShortCircuit { get; } = "Сраб. ИКЗ";
        public static string UsedAddresses { get; } = "Кол-во занимаемых адресов";
        public static string Address { get; } = "Адреса:";
        /// <summary>
        /// The limit of 255 is written into the text and only {0} is filled, so a different limit
        /// needs new text here and in the two address-count strings further down.
        /// </summary>
        public static string AddressTaken { get; } = "{0}/255";

        /// <summary>
        /// These properties return their literal from a getter body instead of an initializer;
        /// callers see the same value either way.
        /// </summary>
        public static string ShouldChangeCableType { get { return "Изменять тип кабеля"; } }
        public static string ShouldChangeCableLength { get { return "Изменять длину кабеля"; } }
        public static string ShouldChangePanelCable { get { return "Изменять кабель ЦБ"; } }
        public static string NewCableLength { get { return "Длина"; } }
        public static string ApplyChanges { get { return "Изменить"; } }

        public static string ApplyChangesForAllLines { get { return "Изменить для всех линий"; } }
        //PANEL DEVICE COLUMN NAMES

        //MAIN WINDOW COLUMN NAMES
        public static string Line { get; } = "Линия";
        /// <summary>
        /// VoltageDrop and TotalVoltage have identical text but are separate properties that can be
        /// changed independently.
        /// </summary>
        public static string VoltageDrop { get; } = "Падение напряжения, В";
        public static string TotalResistancePanel { get; } = "Сопротивление линии “ША“, Ом";
        public static string MaxResistanceLine { get; } = "Максимальное сопротивление линии “ША“, Ом";
        public static string TotalUsedAddresses { get; } = "Количество занятых адресов АУ в линии \"ША\", шт";
        public static string MaxUsedAddresses { get; } = "Максимальное количество АУ в линии \"ША\", шт";
        public static string TotalVoltage { get; } = "Падение напряжения, В";
        public static string MaxVoltage { get; } = "Максимальное падение напряжения, В";
        /// <summary>
        /// TotalConsumptionReport is the same heading without the unit suffix; the four mode
        /// strings below supply the mode and the mA unit.
        /// </summary>
        public static string TotalConsumption { get; } = "Максимальный суммарный ток, потребляемый АУ в линии \"ША\", мА";
        public static string TotalConsumptionReport { get; } = "Максимальный суммарный ток, потребляемый АУ в линии \"ША\"";
        public static string Value { get; } = "Значения";
        public static string Scheme { get; } = "Схема";
        public static string TotalConsumptionNorm { get; } = "в дежурном режиме, мА";
        public static string TotalConsumptionAlarm { get; } = "в тревожном режиме, мА";
        public static string TotalConsumptionShortCircuit { get; } = "в дежурном режиме с учетом активированных ИКЗ, мА";
        public static string TotalConsumptionShortCircuitAlarm { get; } = "в тревожном режиме с учетом активированных ИКЗ, мА";
        public static string Limitation { get; } = "Ограничение";
        public static string PanelLineConfig { get; } = "Топология линии \"ША\"";
        //MAIN WINDOW COLUMN NAMES

        //ADD PANEL WINDOW CONTROL NAMES
        public static string AddPanelWindowHeader { get; } = "Добавление центрального блока";
        //ADD PANEL WINDOW CONTROL NAMES

        //MAIN WINDOW CONTROL NAMES
        public static string ProgramName { get; } = "Address Line Calculator {0}";
        /// <summary>
        /// ProgramName above takes one argument for {0}; PanelName is plain text.
        /// </summary>
        public static string PanelName { get; } = "Название ЦБ";
        //MAIN WINDOW CONTROL NAMES

        //ABOUT WINDOW CONTROL NAMES
        public static string ProgramNameInAbout { get; } = "ПО “Калькулятор адресной линии «ША»“";

        /// <summary>
        /// Takes one argument for {0}.
        /// </summary>
        public static string CurrentVersion { get; } = "Версия {0}";
        /// <summary>
        /// The description is two literals joined with +, which the compiler folds into one
        /// constant string; the space between the sentences is the last character of the first
        /// literal.
        /// </summary>
        public static string AboutDescriptionText { get; } = "ПО “Калькулятор адресной линии «ША»” предназначено для оценочного расчета тока и падения напряжения в адресной линии связи «ША» центрального блока FP-01, входящего в состав прибора приемно-контрольного охранно-пожарного и управления адресного Vesta 01F. " +
                                                                         "ПО “Калькулятор адресной линии «ША»” используется для оценки работоспособности, при заданном сечении и длине кабеля, количества и типа подключаемых устройств при проектировании адресной линии «ША».";

        public static string AboutWindowCloseButtonText { get; } = "Закрыть";
        public static string AboutWindowHeader { get; } = "О программе";
        public static string Help { get; } = "Справка";
        /// <summary>
        /// The contact texts include their labels, such as "E-Mail: " and "Web: ", inside the
        /// values themselves.
        /// </summary>
        public static string Company { get; } = "Contoso Devices";
        public static string CompanyEmail { get; } = "E-Mail: support@contoso.example";

        public static string CompanyWeb { get; } = "Web: https://contoso.example/support/technical_support/";

        public static string CompanyPhone { get; } = "+7(000) 555-01-00";

        //ABOUT WINDOW CONTROL NAMES

        //PANELS CABLE EDIT WINDOW CONTROL NAMES
        public static string NamedLineLength { get; } = "Длина кабеля линии {0}, м";
        /// <summary>
        /// NamedLineLength above takes one {0} argument identifying the line; this property and the
        /// group heading are plain text.
        /// </summary>
        public static string MaximumLineCableLength { get; } = "Максимальная длина кабеля линии, м";
        public static string NamedLineLengthGroup { get; } = "Длины кабелей линий";

        //PANELS CABLE EDIT WINDOW CONTROL NAMES

        //CONTEXT MENU DATA GRID
        public static string Copy { get; } = "Копировать";
        /// <summary>
        /// Clipboard commands for the data grid context menu.
        /// </summary>
        public static string Paste { get; } = "Вставить";
        //CONTEXT MENU DATA GRID

        //ToolTip
        public static string AddDeviceButtonToolTip { get; } = "Добавить устройство";
        /// <summary>
        /// Tooltip texts for the toolbar buttons. Renaming any of them, including
        /// MoveDeviceUpButtonToopTip and MoveDeviceDownButtonToopTip, breaks every use of the old
        /// name.
        /// </summary>
        public static string DeleteDeviceButtonToolTip { get; } = "Удалить устройство";
        public static string EditPanelButtonToolTip { get; } = "Редактировать название ЦБ, тип и длину кабеля";
        public static string MoveDeviceUpButtonToopTip { get; } = "Последовательное перемещение устройства вверх";
        public static string MoveDeviceDownButtonToopTip { get; } = "Последовательное перемещение устройства вниз";
        public static string ChangeDeviceTypeButtonToolTip { get; } = "Изменить тип устройства";
        public static string AddPanelButtonToolTip { get; } = "Добавить центральный блок";
        public static string RemovePanelButtonToolTip { get; } = "Удалить центральный блок";
        public static string AddNewCableTypeButtonToolTip { get; } = "Добавить новый тип";
        public static string RemoveSelectedCableTypeButtonToolTip { get; } = "Удалить выбранный тип";
        //ToolTip

        //ChangeDeviceWindow
        public static string ChangeDeviceWindowTitle { get; } = "Изменить";
        public static string DeviceType { get; } = "Тип устройства";
        //ChangeDeviceWindow

        //ChangeCableParametersWindow
        public static string ChangeCableParametersWindowTitle { get; } = "Редактировать";
        //ChangeCableParametersWindow

        //AddDeviceWindow
        public static string AddDeviceWindowTitle { get; } = "Добавить";
        //AddDeviceWindow

        //CablesWindow
        public static string CablesWindowTitle { get; } = "Кабели";
        //CablesWindow

        //Report
        public static string ReportLineLength { get; } = "Длина линии, м";
        /// <summary>
        /// Error texts for saving a report: one for a file held open by another program, one for
        /// any other failure, plus the message box title.
        /// </summary>
        public static string ReportFileIsAlreadyInUseError { get; } = "Файл отчёта открыт в другой программе, закройте отчёт или сохраните в другой файл.";
        public static string ReportFileUnknownError { get; } = "Произошла ошибка при сохранении отчёта.";
        public static string ErrorMessageBoxTitle { get; } = "Ошибка!";
        //Report

        //ChangeAddressesUsed
        public static string AddressesUsedBefore { get; } = "Занято адресов до: {0}/255.";
        /// <summary>
        /// The before and after counts each take one argument and carry the same fixed 255 as
        /// AddressTaken; MaximumNewAddressesUsed takes the per-device maximum as {0}.
        /// </summary>
        public static string AddressesUsedAfter { get; } = "Занято адресов после: {0}/255.";
        public static string NewValue { get; } = "Новое значение:";
        /// <summary>
        /// The tooltip states that address editing is only for multi-address devices; this class
        /// holds text only and enforces nothing.
        /// </summary>
        public static string ChangeAddressesUsedButtonTooltip { get; } = "Изменить количество занимаемых устройством адресов. Только для многоадресных устройств!";
        public static string MaximumNewAddressesUsed { get; } = "Доступный максимум адресов на устройство: {0}.";
        public static string ChangeUsedAddressesCountWindowTitle { get; } = "Редактировать занимаемые адреса";

        /// <summary>
        /// Placeholder hint for the panel search box.
        /// </summary>
        public static string DefaultSearchPanelHint{ get;} = "Поиск ЦБ";

        /// <summary>
        /// Tooltips for the two theme choices, matching the Light and Dark variants that
        /// ThemeVariantToIconDataConverter distinguishes.
        /// </summary>
        public static string LightThemeToolTip { get; } = "Светлая тема";
        public static string DarkThemeToolTip { get; } = "Тёмная тема";

        /// <summary>
        /// CloseWindowButtonText and AboutWindowCloseButtonText have the same text but are separate
        /// properties.
        /// </summary>
        public static string CloseWindowButtonText { get; } = "Закрыть";
    }
}
