// Stand-in for Mono.Android's Android.App.FragmentManager and FragmentTransaction: transactions run on the next
// turn of the UI loop after Commit; the back stack undoes them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.Views;

namespace Android.App
{
	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity activity;
		readonly Fragment parent;
		readonly List<Fragment> added = new List<Fragment>();
		readonly List<Fragment> retained = new List<Fragment>(); // removed, kept for the back stack
		readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
		readonly List<Action> pending = new List<Action>();
		bool scheduled, executing;
		int nextCommitId;

		internal FragmentManager(Activity activity, Fragment parent) { this.activity = activity; this.parent = parent; }

		public event EventHandler BackStackChanged;
		public int BackStackEntryCount => backStack.Count;
		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public Fragment FindFragmentById(int id) =>
			added.LastOrDefault(f => f.ContainerId == id) ?? retained.LastOrDefault(f => f.ContainerId == id);
		public Fragment FindFragmentByTag(string tag) =>
			tag == null ? null : added.LastOrDefault(f => f.Tag == tag) ?? retained.LastOrDefault(f => f.Tag == tag);

		/// <summary>The state fragments of this manager move to: that of the activity or the parent fragment.</summary>
		int HostState => parent != null ? parent.State : activity.IsDestroyed ? 0 : activity.Resumed ? 4 : activity.Created ? 2 : 1;
		Activity HostActivity => parent != null ? parent.Activity : activity;

		internal int Enqueue(Action action)
		{
			pending.Add(action);
			if (!scheduled) { scheduled = true; UiLoop.Post(() => ExecutePendingTransactions()); }
			// Every commit gets a fresh id here, unlike Android, where Commit returns the back
			// stack entry's index, or a negative number when the transaction was not added to the
			// back stack.
			return nextCommitId++;
		}

		public bool ExecutePendingTransactions()
		{
			// A call made while transactions are running returns false here, unlike Android, which
			// throws IllegalStateException on recursive entry.
			if (executing) return false;
			bool any = false;
			executing = true;
			try {
				while (pending.Count > 0) {
					var a = pending[0];
					pending.RemoveAt(0);
					a();
					any = true;
				}
			} finally { executing = false; scheduled = false; }
			return any;
		}

		internal void Execute(FragmentTransaction t)
		{
			foreach (var op in t.Ops) {
				switch (op.Kind) {
				case OpKind.Add: AddFragment(op.Fragment, op.ContainerId, op.Tag); break;
				case OpKind.Replace:
					foreach (var old in added.Where(f => f.ContainerId == op.ContainerId).Reverse().ToList()) {
						op.Removed.Add(old);
						RemoveFragment(old, t.AddedToBackStack);
					}
					AddFragment(op.Fragment, op.ContainerId, op.Tag);
					break;
				case OpKind.Remove: RemoveFragment(op.Fragment, t.AddedToBackStack); break;
				case OpKind.Detach: DetachFragment(op.Fragment); break;
				case OpKind.Attach: AttachFragment(op.Fragment); break;
				}
			}
			if (t.AddedToBackStack) { backStack.Add(t); BackStackChanged?.Invoke(this, EventArgs.Empty); }
		}

		void Undo(FragmentTransaction t)
		{
			foreach (var op in Enumerable.Reverse(t.Ops)) {
				switch (op.Kind) {
				case OpKind.Add: RemoveFragment(op.Fragment, false); break;
				case OpKind.Replace:
					RemoveFragment(op.Fragment, false);
					foreach (var old in Enumerable.Reverse(op.Removed)) AddFragment(old, op.ContainerId, old.Tag);
					break;
				case OpKind.Remove: AddFragment(op.Fragment, op.Fragment.ContainerId, op.Fragment.Tag); break;
				case OpKind.Detach: AttachFragment(op.Fragment); break;
				case OpKind.Attach: DetachFragment(op.Fragment); break;
				}
			}
		}

		void AddFragment(Fragment f, int containerId, string tag)
		{
			if (added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
			if (f.Manager != null && f.Manager != this) throw new Java.Lang.IllegalStateException("Fragment already active in another manager: " + f);
			retained.Remove(f);
			f.ContainerId = containerId;
			if (tag != null) f.Tag = tag;
			f.Manager = this;
			added.Add(f);
			MoveToState(f, HostState);
		}

		void RemoveFragment(Fragment f, bool keepForBackStack)
		{
			if (!added.Remove(f)) return;
			if (keepForBackStack) { retained.Add(f); MoveToState(f, 1); }
			else { retained.Remove(f); MoveToState(f, 0); }
		}

		void DetachFragment(Fragment f)
		{
			if (f.IsDetachedInternal || !added.Remove(f)) return;
			f.IsDetachedInternal = true;
			retained.Add(f);
			MoveToState(f, 1);
		}

		void AttachFragment(Fragment f)
		{
			if (!f.IsDetachedInternal) return;
			f.IsDetachedInternal = false;
			retained.Remove(f);
			added.Add(f);
			MoveToState(f, HostState);
		}

		ViewGroup FindContainer(int id)
		{
			var v = parent != null ? parent.View?.FindViewById(id) : activity.FindViewById(id);
			if (v == null) throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + id.ToString("x") + " (" + (Device.ResourceName("id", id) ?? "?") + ") for fragment " + GetType().Name);
			return (ViewGroup)v;
		}

		static void Check(Fragment f, string what)
		{
			if (!f.SuperCalled) throw new SuperNotCalledException("Fragment " + f + " did not call through to super." + what + "()");
		}

		internal void MoveToState(Fragment f, int target)
		{
			if (f.State < 1 && target >= 1) {
				f.Activity = HostActivity;
				f.ParentFragment = parent;
				f.SuperCalled = false; f.OnCreate(null); Check(f, "onCreate");
				f.State = 1;
			}
			if (f.State < 2 && target >= 2) {
				ViewGroup container = f.ContainerId != 0 ? FindContainer(f.ContainerId) : null;
				var inflater = f.GetLayoutInflaterInternal(null);
				var view = f.OnCreateView(inflater, container, null);
				f.View = view;
				if (view != null) {
					if (container != null) { container.AddView(view); container.HostsFragments = true; }
					f.OnViewCreated(view, null);
				}
				(f as DialogFragment)?.AfterActivityCreated();
				f.State = 2;
				f.ChildManagerIfAny?.DispatchState();
			}
			if (f.State < 3 && target >= 3) {
				(f as DialogFragment)?.AfterStart();
				f.State = 3;
				f.ChildManagerIfAny?.DispatchState();
			}
			if (f.State < 4 && target >= 4) {
				f.State = 4;
				f.ChildManagerIfAny?.DispatchState();
			}
			if (f.State >= 4 && target < 4) {
				f.ChildManagerIfAny?.DispatchDown(3);
				f.State = 3;
			}
			if (f.State >= 3 && target < 3) {
				f.ChildManagerIfAny?.DispatchDown(2);
				(f as DialogFragment)?.AfterStop();
				f.State = 2;
			}
			if (f.State >= 2 && target < 2) {
				f.ChildManagerIfAny?.DispatchDown(1);
				f.SuperCalled = false; f.OnDestroyView(); Check(f, "onDestroyView");
				if (f.View?.Parent is ViewGroup g) g.RemoveView(f.View);
				f.View = null;
				(f as DialogFragment)?.AfterDestroyView();
				f.State = 1;
			}
			if (f.State >= 1 && target < 1) {
				f.ChildManagerIfAny?.DispatchDown(0);
				f.State = 0;
				f.Manager = null;
				f.Activity = null;
			}
		}

		/// <summary>Moves every added fragment to the host's state (after the host moved up).</summary>
		internal void DispatchState() { foreach (var f in added.ToList()) MoveToState(f, HostState); }
		internal void DispatchDown(int state) { foreach (var f in Enumerable.Reverse(added.ToList())) if (f.State > state) MoveToState(f, state); }
		internal void DispatchActivityCreated() => DispatchState();
		internal void DispatchResume() { ExecutePendingTransactions(); DispatchState(); }
		internal void DispatchPause() => DispatchDown(3);
		internal void DispatchDestroy() { pending.Clear(); DispatchDown(0); }

		// Back stack
		public void PopBackStack() => Enqueue(() => PopTo(null, false, true));
		public void PopBackStack(string name, PopBackStackFlags flags) => Enqueue(() => PopTo(name, (flags & PopBackStackFlags.Inclusive) != 0, false));
		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			return PopTo(null, false, true);
		}

		bool PopTo(string name, bool inclusive, bool topOnly)
		{
			if (backStack.Count == 0) return false;
			// PopBackStack with a null name and no Inclusive flag pops nothing in this stub,
			// unlike Android, which pops the top entry; with Inclusive it pops every entry, as
			// Android does.
			int keep; // number of records that stay
			if (topOnly) keep = backStack.Count - 1;
			else if (name == null) keep = inclusive ? 0 : backStack.Count;
			else {
				int i = backStack.FindLastIndex(r => r.Name == name);
				if (i < 0) return false;
				if (inclusive) while (i > 0 && backStack[i - 1].Name == name) i--;
				keep = inclusive ? i : i + 1;
			}
			if (keep >= backStack.Count) return false;
			while (backStack.Count > keep) {
				var t = backStack[backStack.Count - 1];
				backStack.RemoveAt(backStack.Count - 1);
				Undo(t);
			}
			BackStackChanged?.Invoke(this, EventArgs.Empty);
			return true;
		}
	}

	internal enum OpKind { Add, Replace, Remove, Detach, Attach }

	internal sealed class FragmentOp
	{
		public OpKind Kind; public Fragment Fragment; public int ContainerId; public string Tag;
		public List<Fragment> Removed = new List<Fragment>();
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		internal readonly List<FragmentOp> Ops = new List<FragmentOp>();
		internal bool AddedToBackStack;
		internal string Name;
		bool committed;

		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		FragmentTransaction Op(OpKind kind, Fragment f, int containerId = 0, string tag = null)
		{
			Ops.Add(new FragmentOp { Kind = kind, Fragment = f, ContainerId = containerId, Tag = tag });
			return this;
		}
		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op(OpKind.Add, fragment, containerViewId);
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Add, fragment, containerViewId, tag);
		public FragmentTransaction Add(Fragment fragment, string tag) => Op(OpKind.Add, fragment, 0, tag);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op(OpKind.Replace, fragment, containerViewId);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op(OpKind.Replace, fragment, containerViewId, tag);
		public FragmentTransaction Remove(Fragment fragment) => Op(OpKind.Remove, fragment);
		public FragmentTransaction Detach(Fragment fragment) => Op(OpKind.Detach, fragment);
		public FragmentTransaction Attach(Fragment fragment) => Op(OpKind.Attach, fragment);
		public FragmentTransaction AddToBackStack(string name) { AddedToBackStack = true; Name = name; return this; }
		/// <summary>
		/// Transitions and custom animations are ignored in this stub, unlike Android, which
		/// animates the fragments' views with them.
		/// </summary>
		public FragmentTransaction SetTransition(FragmentTransit transit) => this;
		public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
		public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;

		/// <summary>
		/// Commit never checks the host's state here, unlike Android, which throws
		/// IllegalStateException when committing after the activity saved its state or was
		/// destroyed.
		/// </summary>
		public int Commit()
		{
			if (committed) throw new Java.Lang.IllegalStateException("commit already called");
			committed = true;
			return manager.Enqueue(() => manager.Execute(this));
		}
		public int CommitAllowingStateLoss() => Commit();
	}
}
