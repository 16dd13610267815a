using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6;

namespace VELLABEX.Domain.PU6
{

    /// <summary>
    /// Положение дел по корректировкам в бланках ПУ6
    /// </summary>
    public class PackCorrs
    {
        /// <summary>
        /// Поправка к сумме платежей
        /// </summary>
        public decimal CorrPaymentSum { get; set; }

        /// <summary>
        /// Поправка к сумме ПФ
        /// </summary>
        public decimal CorrContributionSum { get; set; }

        /// <summary>
        /// поправка к сумме ФСД
        /// </summary>
        public decimal CorrContribution { get; set; }
        
        public PackCorrs(decimal corrPaymentSum, decimal corrContributionSum, decimal corrContribution)
        {
            CorrPaymentSum = corrPaymentSum;
            CorrContributionSum = corrContributionSum;
            CorrContribution = corrContribution;
        }
    }


    /// <summary>
    /// Проекция бланков, описывающих состояние лицевых счетов плательщика ДСВ под влиянием нового пакета.
    /// </summary>
    public class PayerPU6FormsProjection: List<PU6DTO>
    {
        #region Fields
        public Dictionary<decimal, PackCorrs> packCorrs;
        private int _maxIdForNewForms;
        #endregion

        #region Properties
        /// <summary>
        /// Детали плательщика
        /// </summary>
        public VELLABEXPayerDTO Payer { get; set; }
        
        #endregion

        #region Instantiate
        public PayerPU6FormsProjection()
        {
            packCorrs = new Dictionary<decimal, PackCorrs>();
        }

        /// <summary>
        /// Создает экземпляр из списка бланков
        /// </summary>
        /// <param name="list">Список форм ДСВ</param>
        public PayerPU6FormsProjection(IEnumerable<PU6DTO> list)
            : base(new List<PU6DTO>())
        {
            packCorrs = new Dictionary<decimal, PackCorrs>();

            if (list == null) return;

            AddForms(list.ToList()); //чтение форм
        }


        /// <summary>
        /// Создает экземпляр проекции из Pack-а и дополнительных параметров
        /// </summary>
        /// <param name="pack"></param>
        /// <param name="pu6Db">Доступ к слою хранения данных</param>
        public PayerPU6FormsProjection(PackDTO pack, IPU6DB pu6Db):this()
        {
            try
            {
                List<PU6DTO> dbForms = null;

                if (pu6Db != null)
                {
                    dbForms = pu6Db.GetPU6FormsByPayerAndPersons(pack.PU6Forms[0].PayerId, pack.PU6Forms);
                }

                if (dbForms != null)
                {
                    AddRange(ProcessFormsBeforeAdd(dbForms));
                }

                foreach (PU6DTO newForm in pack.PU6Forms)
                {
                    PU6DTO prevForm = null;
                    if (pu6Db != null)
                    {
                        prevForm = pu6Db.GetPrevPU6(newForm);
                    }

                    if (prevForm != null)
                    {
                        if (!newForm.IsDebtRepayments || 
                            (newForm.IsDebtRepayments && prevForm.Year == newForm.Year))
                        {
                            RemoveForm(this.FirstOrDefault(f => f.PU6Id == prevForm.PU6Id));
                        }
                    }

                    if (newForm.PU6Type != PU6Type.Rejection)
                    {
                        AddForm(newForm); //чтение форм
                    }   
                    
                }
                Payer = pack.Payer;
            }
            catch (PersonMissingException e)
            {
                throw e;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Добавить одну форму в лицевой счет
        /// </summary>
        /// <param name="form"></param>
        public void AddForm(PU6DTO form)
        {
            List<PU6DTO> list = new List<PU6DTO>();
            list.Add(form);
            AddForms(ProcessFormsBeforeAdd(list));
        }

        /// <summary>
        /// Удалить одну форму из лицевого счета
        /// </summary>
        /// <param name="form"></param>
        public void RemoveForm(PU6DTO form)
        {
            if (Contains(form))
            {
             List<PU6DTO> list = new List<PU6DTO>();
                list.Add(form);
                RemoveForms(list);
            }
        }

        /// <summary>
        /// Добавить формы в лицевой счет.
        /// Производит подмену ИД на отрицательное значение для новых форм
        /// Производит преобразования типов форм, не соответствующих общему типу
        /// </summary>
        public void AddForms(List<PU6DTO> formsToAdd)
        {
            foreach (var form in formsToAdd)
            {

                if (!packCorrs.ContainsKey(form.Tariff))
                {
                    packCorrs.Add(form.Tariff,new PackCorrs(0, 0, 0));
                }
                packCorrs[form.Tariff].CorrPaymentSum += form.PaymentSum.Nvl(0);
                packCorrs[form.Tariff].CorrContributionSum += form.ContributionSum.Nvl(0);
                packCorrs[form.Tariff].CorrContribution += form.Contribution.Nvl(0);
            }

            AddRange(ProcessFormsBeforeAdd(formsToAdd));
        }

        /// <summary>
        /// Удалить формы из лицевого счета из параметра формы. 
        /// Суммы удаляемых форм вычитаются из поправок по тарифам.
        /// </summary>
        public void RemoveForms(List<PU6DTO> formsToRemove)
        {
            foreach (var form in formsToRemove)
            {
                if (!packCorrs.ContainsKey(form.Tariff))
                {
                    packCorrs.Add(form.Tariff, new PackCorrs(0, 0, 0));
                }
                    packCorrs[form.Tariff].CorrPaymentSum -= form.PaymentSum.Nvl(0);
                    packCorrs[form.Tariff].CorrContributionSum -= form.ContributionSum.Nvl(0);
                    packCorrs[form.Tariff].CorrContribution -= form.Contribution.Nvl(0);              
            }
            foreach (PU6DTO form in formsToRemove)
            {
                if (Contains(form))
                    Remove(form);
            }
        }

        /// <summary>
        /// Производит подмену ИД на отрицательное значение для новых форм
        /// Производит преобразования типов форм, не соответствующих общему типу
        /// </summary>
        private List<PU6DTO> ProcessFormsBeforeAdd(IEnumerable<PU6DTO> dbForms)
        {
            List<PU6DTO> forms = new List<PU6DTO>(dbForms);

            //замена *ФактСтаж на *Раб
            ReplaceFactToRabInternal(forms);

            // для новых форм подменяет ИД на отрицательное значение
            AddIdToNewForms(forms);

            return forms;
        }

        void AddIdToNewForms(List<PU6DTO> forms)
        {
            foreach (var form in forms.Where(f => BaseDTO.IsNullValue(f.PU6Id)))
            {
                _maxIdForNewForms--;
                form.PU6Id = _maxIdForNewForms;
            }
        }

        /// <summary>
        /// Производит преобразование факт-стажа в рабочий стаж формы
        /// </summary>
        private static void ReplaceFactToRabInternal(IEnumerable<PU6DTO> forms)
        {
            foreach (PU6DTO form in forms)
            {
                if (form.ActivityTypeCode != null)
                {
                    if (form.ActivityTypeCode.IndexOf("ПЕДФАКТ", StringComparison.Ordinal) >= 0)
                    {
                        //педагогический
                        form.ActivityTypeCode = "ПЕДРАБ";
                    }

                    if (form.ActivityTypeCode.IndexOf("МЕДФАКТ", StringComparison.Ordinal) >= 0)
                    {
                        //медицинский
                        form.ActivityTypeCode = "МЕДРАБ";
                    }
                }
            }
        }
        #endregion

    }
}
