/*
 * Holds one project's site label, coverage month and year, sheet title and description, POI
 * category and image URIs as bindable properties. Every setter stores the new value and then calls
 * the inherited OnPropertyChanged with the property name as a literal string, so renaming a
 * property means updating that string too. No setter compares old and new values, so
 * OnPropertyChanged is called even when the same value is assigned again.
 */
using System.Collections.Generic;
using Veldedor.Model;
using Veldedor.ViewModel;

namespace Veldedor.Model
{
	public class ProjectModel : BaseViewModel
	{
	#region DatabaseFields

		private string _projectSite;
		/// <summary>
		/// Projet label.
		/// </summary>
		public string ProjectSite
		{
			get { return _projectSite; }
			set
			{
				_projectSite = value;
				OnPropertyChanged("ProjectSite");
			}
		}

		private string _dateMonth;
		/// <summary>
		/// Data coverage month.
		/// </summary>
		public string DateMonth
		{
			get { return _dateMonth; }
			set
			{
				_dateMonth = value;
				OnPropertyChanged("DateMonth");
			}
		}

		private int _dateYear;
		/// <summary>
		/// Data coverage year.
		/// </summary>
		public int DateYear
		{
			get { return _dateYear; }
			set
			{
				_dateYear = value;
				OnPropertyChanged("DateYear");
			}
		}

	#endregion DatabaseFields

	#region CodedFields

		private string _title;
		/// <summary>
		/// Sheet label.
		/// </summary>
		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		private string _info;
		/// <summary>
		/// Sheet description.
		/// </summary>
		public string Info
		{
			get { return _info; }
			set
			{
				_info = value;
				OnPropertyChanged("Info");
			}
		}

		private Core.Model.EPoiPicto _poiType;
		/// <summary>
		/// Project category.
		/// </summary>
		public Core.Model.EPoiPicto PoiType
		{
			get { return _poiType; }
			set
			{
				_poiType = value;
				OnPropertyChanged("PoiType");
			}
		}

		/// <summary>
		/// Assigning a new list calls OnPropertyChanged, but adding or removing items in the
		/// current list does not.
		/// </summary>
		private List<string> _imageList;
		/// <summary>
		/// Sheet images uri.
		/// </summary>
		public List<string> ImageList
		{
			get { return _imageList; }
			set
			{
				_imageList = value;
				OnPropertyChanged("ImageList");
			}
		}

	#endregion CodedFields
	}
}
