/*
 * Runs a two-step modal wizard that adds or edits a PU6 record. The constructor prepares the view
 * model: for Add it builds a new one and fills in defaults from local settings, and for Edit it
 * uses the one passed in. In both cases it attaches fresh data sources. Create then loops, showing
 * a common-information dialog and then a charge dialog, and the step handlers talk to that loop
 * only through the shared isClose flag. On Next in the charge step the data is validated, saved
 * whatever the validation result, and FinishCreatingForm is raised with the saved id and any
 * validation messages.
 */
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.BLL.ValidationRule.ValidationRuleSet;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Utils;
using VELLABEX.Nabivalka.PU6.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.FormationPU6
{
    /// <summary>
    /// Signature for FinishCreatingForm subscribers; the args carry the saved id, the change type
    /// and the validation result.
    /// </summary>
    public delegate void PU6ChangeEventHandler(object sender, PU6ChangeEventArgs e);

    public class FormationPU6FormManager
    {
        /// <summary>
        /// Класс для получения параметров для ПУ6 из локальной БД
        /// </summary>
        private readonly PU6SettingsDB pu6SettingsDB = new PU6SettingsDB();

        /// <summary>
        /// ViewModel для редактирования ПУ6
        /// </summary>
        private readonly EditPU6ViewModel viewModel;

        /// <summary>
        /// Тип действия над ПУ6
        /// </summary>
        private readonly ChangeType changeType;

        /// <summary>
        /// Признак закрытия формы редактирования
        /// </summary>
        private bool isClose;

        /// <summary>
        /// Raised only after a charge-step save; never raised when the user cancels.
        /// </summary>
        public event PU6ChangeEventHandler FinishCreatingForm;

        /// <summary>
        /// Конструктор
        /// </summary>
        public FormationPU6FormManager(ChangeType changeType, EditPU6ViewModel pu6ViewModel)
        {
            this.changeType = changeType;

            switch (changeType)
            {
                case ChangeType.Add:

                    // May return null, in which case no defaults are applied.
                    PU6ParamsDTO settings = pu6SettingsDB.GetSettings();

                    // For Add the pu6ViewModel argument is ignored and a new view model is built
                    // with its own data sources.
                    viewModel = new EditPU6ViewModel()
                    {
                        SpecialMarkDB = new PU6SpecialMarkDB(),
                        ProfessionCodeDB = new PU6ProfessionDB(),
                        ActivityTypeCodeDB = new PU6ActivityTypeCodeDB(),
                        PersonDB = new DAL.Client.PersonDB(),
                        ClientPersonDB = new DAL.Client.PersonDB()
                    };

                    AddPU6FormObserver addFormObserver = new AddPU6FormObserver(viewModel);

                    // Keeps only the date part of now, so 14:35 on a given day becomes 00:00 of
                    // that day.
                    viewModel.FillDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                    viewModel.IsFormByConclusion = false;

                    if (settings != null)
                    {
                        // A zero or negative setting means no default, and the view model keeps
                        // its own value.
                        if (settings.DefaultYear > 0)
                        {
                            viewModel.Year = settings.DefaultYear;
                        }

                        if (settings.DefaultQuarter > 0)
                        {
                            viewModel.Quarter = settings.DefaultQuarter;
                        }
                        if (settings.DefaultPU6Type > 0)
                        {
                            viewModel.PU6Type = settings.DefaultPU6Type;
                        }
                    }

                    break;
                case ChangeType.Edit:

                    // Edit needs an existing view model; a null one is rejected here.
                    if (pu6ViewModel == null)
                    {
                        throw new ArgumentException("PU6ViewModel is null");
                    }

                    viewModel = pu6ViewModel;
                    // Data sources are replaced with fresh instances even if the supplied view
                    // model already had some.
                    viewModel.PersonDB = new DAL.Client.PersonDB();
                    viewModel.SpecialMarkDB = new PU6SpecialMarkDB();
                    viewModel.ProfessionCodeDB = new PU6ProfessionDB();
                    viewModel.ActivityTypeCodeDB = new PU6ActivityTypeCodeDB();
                    viewModel.ClientPersonDB = new DAL.Client.PersonDB();

                    AddPU6FormObserver editFormObserver = new AddPU6FormObserver(viewModel);

                    break;
                default:
                    // Any other ChangeType is rejected, so viewModel is always assigned once
                    // construction succeeds.
                    throw new ArgumentException("ChangeType");
            }
        }

        /// <summary>
        /// Создание ПУ6
        /// </summary>
        public void Create()
        {
            // Each pass shows step 1 and then step 2. Pressing Back in step 2 closes it and falls
            // through to the next pass, which reopens step 1. The loop exits only once a handler
            // sets isClose.
            while (true)
            {
                if (isClose)
                {
                    return;
                }

                //Очищаем ошибки, если они были, чтобы их заново добавить
                viewModel.ClearErrorsInChargeStep();

                // Back is disabled because step 1 has no previous step.
                CommonInformationStepForm form = new CommonInformationStepForm
                {
                    BackStepEnabled = false
                };

                // Both dialogs share the same handlers, which tell them apart by the type of the
                // sender.
                form.NextStep += form_NextStep;
                form.BackStep += form_BackStep;
                form.Cancel += form_Cancel;

                form.Bind(viewModel);

                // Blocks until a handler closes the dialog; entered data persists between passes
                // in the shared view model.
                form.ShowDialog();
                form.Dispose();

                // Cancelling in step 1 sets isClose, and without this check the charge step would
                // open anyway.
                if (isClose)
                {
                    return;
                }

                // The charge step's Next button performs the save, hence its caption.
                ChargeStepForm chargeStepForm = new ChargeStepForm
                {
                    NextStepButtonText = "Cохранить"
                };

                chargeStepForm.NextStep += form_NextStep;
                chargeStepForm.BackStep += form_BackStep;
                chargeStepForm.Cancel += form_Cancel;

                chargeStepForm.Bind(viewModel);

                chargeStepForm.ShowDialog();
                chargeStepForm.Dispose();
            }
        }

        #region События на формах

        /// <summary>
        /// Closes without setting isClose, so Create's loop carries on rather than returning.
        /// </summary>
        private void form_BackStep(object sender, System.EventArgs e)
        {
            ((Form)sender).Close();
        }

        private void form_NextStep(object sender, System.EventArgs e)
        {
            if (sender is FormationPU6StepForm nextForm)
            {
                if (nextForm is CommonInformationStepForm)
                {
                    // When the check passes, closing the dialog lets Create move on to the charge
                    // step; when it fails, the dialog stays open with the errors shown.
                    if (viewModel.CheckPosibilityGoToChargeStep())
                    {
                        nextForm.Close();
                    }
                    else
                    {
                        nextForm.UpdateErrors();
                        string message = nextForm.GetAllErrors();
                        // Falls back to a generic message when the form reports no specific
                        // errors.
                        if (string.IsNullOrEmpty(message))
                            message = "Введены неправильные данные.";
                        MessageBox.Show(message, "Ошибки", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                if (nextForm is ChargeStepForm)
                {
                    // Both the step-1 check and the save check must pass before anything is
                    // validated or saved.
                    if (viewModel.CheckPosibilityGoToChargeStep() && viewModel.CheckSave())
                    {
                        PU6ValidatorNabivalka validator;

                        VELLABEXPayerDTO payer = new PayerDB().GetPayer(int.MinValue);

                        PU6DTO dto = viewModel.GetDTO();
                        dto.Payer = payer;

                        PU6ValidationContextBase pu6ValidationContext = new PU6ValidationContextBase(new PU6DB(), new SpecialMarkDB(),
                            new ActivityTypeCodeDB(), new ProfessionDB(), new ProfessionDetailDB(), new VELLABEXRowDB(),
                            new AverageSalaryDB(), new DAL.Client.PersonDB(), new Version(3, 0), new RecontrolExclusionsDb());

                        // The registration and liquidation date rules are enabled only when a
                        // payer was found and it requests them; a null payer turns them off.
                        bool isCheckRegLiqDates = payer != null && payer.IsCheckRegAndLiqDates;

                        validator = new PU6ValidatorNabivalka(pu6ValidationContext, new RuleSetNabivalka(isCheckRegLiqDates));

                        bool isValidPU6 = true;
                        List<RuleMessage> validationMessages = null;

                        // A validation failure does not block saving: the errors are shown, then
                        // kept for the event args.
                        if (!validator.Check(dto))
                        {
                            isValidPU6 = false;
                            validationMessages = validator.ErrorMessages;
                            MessageBox.Show(NabivalkaValidationLogFormatter.GetErrorTextForOnePU6(validator), "Ошибки", MessageBoxButtons.OK);
                        }

                        dto.ChangePU6TypeAccordingServer(); 

                        // Save returns the stored record, whose PU6Id is used for the messages and
                        // the event below.
                        dto = SavePU6Form(viewModel);

                        // The messages were produced before the save, so their PU6 references are
                        // given the id assigned by the save; for example, if the save yields id
                        // 42, every message's PU6.PU6Id becomes 42.
                        if (validationMessages != null)
                        {
                            foreach (RuleMessage rm in validationMessages)
                            {
                                rm.PU6.PU6Id = dto.PU6Id;
                            }
                        }

                        // IsValid is false and ErrorMessages is non-null only when validation
                        // failed; otherwise the messages are null.
                        OnFinishCreatingForm(new PU6ChangeEventArgs() { PU6Id = dto.PU6Id, ChangeType = changeType,
                            IsValid = isValidPU6, ErrorMessages = validationMessages});

                        // isClose is set before closing so that Create returns instead of
                        // reopening step 1.
                        isClose = true;
                        nextForm.Close();
                    }
                    else
                    {
                        // Refreshes the error display; the dialog stays open for corrections.
                        nextForm.UpdateErrors();
                        MessageBox.Show("Введены неправильные данные.");
                    }
                }
            }
        }

        private void form_Cancel(object sender, System.EventArgs e)
        {
            // OK sets isClose and closes the dialog, ending the wizard; Cancel leaves the dialog
            // open and changes nothing.
            if (MessageBox.Show("Вы действительно хотите закрыть эту форму?", "Внимание",
                MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                isClose = true;
                ((Form)sender).Close();
            }
        }

        #endregion События на формах

        #region Методы
        /// <summary>
        /// Сохранение ПУ6
        /// </summary>
        /// <param name="pu6ViewModel">ViewModel для сохранения ПУ6</param>
        /// <returns>DTO сохраненного ПУ6</returns>
        private PU6DTO SavePU6Form(PU6ViewModel pu6ViewModel)
        {
            // Builds the DTO from the view model and returns the record as saved by PU6DB.
            PU6DTO pu6 = pu6ViewModel.GetDTO();
            return new PU6DB().Save(pu6);
        }
        #endregion

        protected virtual void OnFinishCreatingForm(PU6ChangeEventArgs e)
        {
            // The event is raised only when there are subscribers; the null check avoids invoking
            // an empty delegate.
            if (FinishCreatingForm != null)
            {
                FinishCreatingForm(this, e);
            }
        }
    }
}
