using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class PersonDTO : BaseDTO
    {
        /// <summary>
        /// Идентификатор лица, получившего ПУПить
        /// </summary>
        public long PersonId { get; set; }

        /// <summary>
        /// Идентификатор лица, получившего ПУПить
        /// </summary>
        public long NPU04001 { get; set; }

        #region data from PUP
        /// <summary>
        /// Страховой номер
        /// </summary>
        private string ensuranceNum;
        public string EnsuranceNumber
        {
            get
            {
                return ensuranceNum;
            }
            set
            {
                ensuranceNum = value == null ? null: value.Trim().ToUpper();
            }
        }

        /// <summary>
        /// Фамилия ЗЛ
        /// </summary>
        public string LastName { get; set; }
        
        /// <summary>
        /// Имя ЗЛ
        /// </summary> 
        public string FirstName { get; set; }

        /// <summary>
        /// Отчество ЗЛ
        /// </summary> 
        private string middleName; 
        public string MiddleName
        {
            get
            {
                return middleName;
            }
            set
            {
                middleName = value == null ? null : value.Trim().ToUpper();
            }
        }

        /// <summary>
        /// Дата рождения ЗЛ
        /// </summary>
        public DateTime BirthDate { get; set; }

        /// <summary>
        /// Дата смерти ЗЛ
        /// </summary>
        public DateTime DeathDate { get; set; }

        /// <summary>
        /// Пол ЗЛ
        /// </summary>
        public PersonSex Sex { get; set; }

        /// <summary>
        /// Доплата к пенсии ПП
        /// </summary>
        public int DpPPFlag { get; set; }

        /// <summary>
        /// ПУПить по ДпПП решенные
        /// Есть ли ДпПП. Значение True (есть) будет если SolutionStateID = code_dpp_solution_state.корректировка=4
        /// SolutionStateCode выбирается из DP
        /// </summary>
        public bool HasDpPPAssigned
        {
            get { return SolutionStateId == 4; }
        }
        #endregion

        #region Solution state
        /// <summary>
        /// Статус решения по ДпПП
        /// Может быть пустым, если информации по ДпПП нет
        /// </summary>
        public int SolutionStateId { get; set; }

        public bool ЕстьЗаявлениеНоНеВынесеноРешение
        {
            get
            {
                return !IsNullValue(SolutionStateId) &&
                         SolutionStateId != 4 &&// не для государственного служащего
                         SolutionStateId != 5 &&// отказать
                         SolutionStateId != 11 &&// заявлений не поступало
                         SolutionStateId != 12; //ПУПить по 2 сведениям
            }
        }
        #endregion

        public bool IsDead { get; set; } // погиб

        public bool IsPU6Locked { get; set; }

        /// <summary>
        /// Тип периода
        /// </summary>
        public IncidentType IncidentType { get; set; }

        /// <summary>
        /// Тип пенсионного дела
        /// </summary>
        public CaseType CaseType { get; set; }

        #region Конструкторы
        public PersonDTO()
        {
            PersonId = GetNullValue(PersonId);
            EnsuranceNumber = GetNullValue(EnsuranceNumber);
            LastName = GetNullValue(LastName);
            FirstName = GetNullValue(FirstName);
            MiddleName = GetNullValue(MiddleName);
            BirthDate = GetNullValue(BirthDate);
            DeathDate = GetNullValue(DeathDate);
            DpPPFlag = GetNullValue(DpPPFlag);
            SolutionStateId = GetNullValue(SolutionStateId);
            IsDead = false;
            IsPU6Locked = false;
            IncidentType = IncidentType.NoValue;
            HistDate = GetNullValue(HistDate);
        }
        #endregion

        /// <summary>
        /// ПУПИТ Новый
        /// </summary>
        /// <returns></returns>
        public bool IsNew()
        {
            return IsNullValue(PersonId);
        }

        public DateTime HistDate { get; set; }
    }
}
