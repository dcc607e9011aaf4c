using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Globalization;

namespace Ixtetra
{	
	/// <summary>
	/// Row for Adapter_Sales_Details; every value stays a string, and Amount and Commission are
	/// parsed only when a row is drawn.
	/// </summary>
	public class cls_Sales_Details
	{
		string _service;
		string _eusid;
		string _amount;
		string _commission;
		string _terminaldate;
		string _localref;

		public cls_Sales_Details(string service, string eusid, string amount, string commission, string terminaldate, string localref)
		{
			_service = service;
			_eusid = eusid;
			_amount = amount;
			_commission = commission;
			_terminaldate = terminaldate;
			_localref = localref;
		}

		public string Service
		{
			get { return _service; }
			set { _service = value; }
		}

		public string Eusid
		{
			get { return _eusid; }
			set { _eusid = value; }
		}

		public string Amount
		{
			get { return _amount; }
			set { _amount = value; }
		}
		public string Commission
		{
			get { return _commission; }
			set { _commission = value; }
		}
		public string Terminaldate
		{
			get { return _terminaldate; }
			set { _terminaldate = value; }
		}
		public string Localref
		{
			get { return _localref; }
			set { _localref = value; }
		}

	}

	/// <summary>
	/// Reversible transaction as Revert builds it: ID is the original operation reference, Monto
	/// the amount, Telefonica the operator id, Telefono the phone number and Hora the original
	/// operation date.
	/// </summary>
	public class cls_Reverse
	{
		string _id;
		string _monto;
		string _telefonica;
		string _telefono;
		string _hora;

		public cls_Reverse(string id, string monto, string telefonica, string telefono, string hora)
		{
			_id = id;
			_monto = monto;
			_telefonica = telefonica;
			_telefono = telefono;
			_hora = hora;
		}

		public string ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Monto
		{
			get { return _monto; }
			set { _monto = value; }
		}

		public string Telefonica
		{
			get { return _telefonica; }
			set { _telefonica = value; }
		}

		public string Telefono
		{
			get { return _telefono; }
			set { _telefono = value; }
		}

		public string Hora
		{
			get { return _hora; }
			set { _hora = value; }
		}
	}

	/// <summary>
	/// Summary list adapter; row ids are just positions, so an id follows the row's place in the
	/// list, not the row itself.
	/// </summary>
	public class Adapter_Sales_Resum : BaseAdapter<cls_Sale_Resum>
	{
		List<cls_Sale_Resum> items;
		Activity context;
		public Adapter_Sales_Resum(Activity context, List<cls_Sale_Resum> items)
			: base()
		{
			this.context = context;
			this.items = items;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent )
		{
			cls_Sale_Resum item = items[position];
			View view = convertView;

			// convertView is a recycled row from the list view; the layout is inflated, with no
			// parent, only when none is offered.
			if (view == null)	
				view = context.LayoutInflater.Inflate(Resource.Layout.ListView_Sales_Resum, null);

			CultureInfo ci = new CultureInfo("es-DO");
			double amountdouble = Convert.ToDouble (item.Amount);
			double commissiondouble = Convert.ToDouble (item.Commission);
			// The "c" format under es-DO adds that culture's currency symbol and separators. The
			// result goes into the lblcart_Date view.
			string Amount = String.Format (ci, "{0:c}", amountdouble );
			String Monto = String.Format (ci, "{0:c}", commissiondouble);

			view.FindViewById<TextView> (Resource.Id.lblcart_service).Text = item.Service;
			view.FindViewById<TextView> (Resource.Id.lblcart_Date).Text = Amount;

			// Type "20" marks the TOTAL row appended by R_Sales_Resum (ordinary rows carry "10");
			// only that row's two labels are set to black here.
			if (item.Type == "20") {
				TextView lblcart_service1 = view.FindViewById<TextView>(Resource.Id.lblcart_service);
				TextView lblcart_Date1 = view.FindViewById<TextView>(Resource.Id.lblcart_Date);
				lblcart_service1.SetTextColor(Android.Graphics.Color.Black);
				lblcart_Date1.SetTextColor(Android.Graphics.Color.Black);
			}

			return view;
		}

		public override int Count
		{
			get 
			{ 
				return items.Count;
			}
		}

		public override cls_Sale_Resum this[int index]
		{
			get 
			{ 
				return items[index];
			}
		}
	}

	/// <summary>
	/// Summary row: in R_Sales_Resum, Amount is the sales sum and Commission the transaction count,
	/// both as strings, and Type picks the row styling in Adapter_Sales_Resum.
	/// </summary>
	public class cls_Sale_Resum
	{

		string _service;
		string _amount;
		string _commission;
		string _type;

		public cls_Sale_Resum(string service, string amount, string commission, string type)
		{
			_service = service;
			_amount = amount;
			_commission = commission;
			_type = type;
		}

		public string Service
		{
			get { return _service; }
			set { _service = value; }
		}

		public string Amount
		{
			get { return _amount; }
			set { _amount = value; }
		}
		public string Commission
		{
			get { return _commission; }
			set { _commission = value; }
		}
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}


	}

	/// <summary>
	/// Detail list adapter; it shows Service, Eusid and the formatted Amount, while Terminaldate
	/// and Localref are not displayed.
	/// </summary>
	public class Adapter_Sales_Details : BaseAdapter<cls_Sales_Details>
	{
		List<cls_Sales_Details> items;
		Activity context;
		public Adapter_Sales_Details(Activity context, List<cls_Sales_Details> items)
			: base()
		{
			this.context = context;
			this.items = items;
		}


		public override long GetItemId(int position)
		{
			return position;
		}


		public override View GetView(int position, View convertView, ViewGroup parent )
		{
			cls_Sales_Details item = items[position];
			View view = convertView;

			if (view == null)	
				view = context.LayoutInflater.Inflate(Resource.Layout.ListView_Sales_Details, null);

			CultureInfo ci = new CultureInfo("es-DO");
			// Commission is parsed as well as Amount, so both must be numeric strings or null, or
			// GetView throws.
			double commissiondouble = Convert.ToDouble (item.Commission);
			double amountdouble = Convert.ToDouble (item.Amount);
			string Amount = String.Format (ci, "{0:c}", amountdouble );
			String Monto = String.Format (ci, "{0:c}", commissiondouble);
			view.FindViewById<TextView> (Resource.Id.lblcart_service).Text = item.Service;
			view.FindViewById<TextView> (Resource.Id.lblcart_eusid).Text = item.Eusid;
			view.FindViewById<TextView> (Resource.Id.lblcart_Date).Text = Amount;

			return view;
		}

		public override int Count
		{
			get 
			{ 
				return items.Count;
			}
		}

		public override cls_Sales_Details this[int index]
		{
			get 
			{ 
				return items[index];
			}
		}
	}

	/// <summary>
	/// Reversal list adapter used by Revert; Revert's click handler uses the clicked position to
	/// index the same list it passed in here.
	/// </summary>
	public class adapter_listview_Reverse : BaseAdapter<cls_Reverse>
	{
		List<cls_Reverse> items;
		Activity context;
		public adapter_listview_Reverse(Activity context, List<cls_Reverse> items)
			: base()
		{
			this.context = context;
			this.items = items;
		}


		public override long GetItemId(int position)
		{
			return position;
		}


		public override View GetView(int position, View convertView, ViewGroup parent )
		{
			cls_Reverse item = items[position];
			View view = convertView;

			if (view == null)	
				view = context.LayoutInflater.Inflate(Resource.Layout.ListView_Reverse, null);

			CultureInfo ci = new CultureInfo("es-DO");

			double montodouble = Convert.ToDouble (item.Monto);
			String Monto = String.Format (ci, "{0:c}", montodouble);
			// The operator id goes through ServiceNameTraslate.Request, and the row shows that
			// result as the carrier.
			ServiceNameTraslate SNT = new ServiceNameTraslate();
			string Carrier = SNT.Request (item.Telefonica);
			view.FindViewById<TextView> (Resource.Id.lblcart_Carrier).Text = Carrier;
			view.FindViewById<TextView> (Resource.Id.lblcart_Amout).Text = Monto;
			view.FindViewById<TextView> (Resource.Id.lblcart_telephone).Text = item.Telefono;

			return view;
		}

		public override int Count
		{
			get 
			{ 
				return items.Count;
			}
		}

		public override cls_Reverse this[int index]
		{
			get 
			{ 
				return items[index];
			}
		}
	}

}
