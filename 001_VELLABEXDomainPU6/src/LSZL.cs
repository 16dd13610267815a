using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6
{
    public static class LSZLExtensions
    {
        public static LSZL ToLSZLList(this IEnumerable<PU6DTO> source)
        {
            return new LSZL(source);
        }
    }

    /// <summary>
    /// Список бланков ЛСЗЛ с расширением до ограниченного множества методов IList
    /// </summary>
    public class LSZL : List<PU6DTO>
    {
        #region Fields
        int _maxIdForNewForms;
        #endregion

        #region Properties
        /// <summary>
        /// Персональные данные
        /// </summary>
        public PersonDTO Person { get; set; }

        /// <summary>
        /// Плательщик ДСВ
        /// </summary>
        public VELLABEXPayerDTO Payer { get; set; }

        public List<PU6DTO> ImportedPU6
        {
            get { return this.Where(pu6 => pu6.PU6Id < 0).ToList(); }
        }
        #endregion

        #region Instantiate
        public LSZL() { }

        /// <summary>
        /// Создание экземпляра из списка бланков ДСВ
        /// Сохраняет данные персоны идентификации
        /// Производит подмену ИД на отрицательное значение для новых форм
        /// Производит преобразования типов форм, не соответствующих общему типу
        /// </summary>
        /// <param name="list">Список форм ДСВ</param>
        public LSZL(IEnumerable<PU6DTO> list)
            : base(new List<PU6DTO>())
        {
            if (list == null || !list.Any()) return;

            Person = list.First().Person; //данные аутентификации
            
            AddForms(list.ToList()); //чтение форм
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
            AddRange(ProcessFormsBeforeAdd(list));
        }

        /// <summary>
        /// Добавить формы в лицевой счет.
        /// Производит подмену ИД на отрицательное значение для новых форм
        /// Производит преобразования типов форм, не соответствующих общему типу
        /// </summary>
        public void AddForms(List<PU6DTO> formsToAdd)
        {
            AddRange(ProcessFormsBeforeAdd(formsToAdd));
        }

        /// <summary>
        /// Удалить одну форму из лицевого счета
        /// </summary>
        /// <param name="form"></param>
        public void RemoveForm(PU6DTO form)
        {
            if (Contains(form))
                Remove(form);
        }

        /// <summary>
        /// Удалить формы из лицевого счета из параметра формы. 
        /// </summary>
        public void RemoveForms(List<PU6DTO> formsToRemove)
        {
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

            // для новых форм подменяет ИД НА ОТРИЦАТЕЛЬНОЕ ЗНАЧЕНИЕ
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
