/*
 * Builds menus with MenuFactory and checks how it orders sections by id, skips hidden or disabled
 * commands and places separators. It also checks how it picks new first and last section ids.
 */
using System;
using Janus.Windows.UI.CommandBars;
using Velletec.Library.Grid;
using Xunit;

namespace Velletec.Library.Grid.Tests
{
	public class MenuFactoryTests
	{
		[Fact]
		public void ProduceMenuShowsEnabledVisibleCommandsOfSectionsInIdOrderWithSeparators()
		{
			MenuFactory factory = new MenuFactory();
			factory.AddSection(5);
			factory.AddSection(1);
			factory.AddSection(3);
			factory.AddSection(7);
			factory.AddUICommandToSection(5, "c", "C", null);
			factory.AddMenuCommandRangeToSection(1, new UICommand[] { new UICommand("a", "A"), new UICommand("b", "B") });
			UICommand hidden = new UICommand("h", "H");
			hidden.Visible = Janus.Windows.UI.InheritableBoolean.False;
			factory.AddUICommandToSection(3, hidden);
			factory.AddUICommandToSection(7, "d", "D", null);
			factory.DisableSection(7);

			UICommand[] menu = factory.ProduceMenu();

			// Sections come out in id order 1, 3, 5, 7. Section 3 holds only a hidden command and
			// 7 is disabled, so a single separator sits between sections 1 and 5.
			Assert.Equal(new[] { "a", "b", "separator", "c" }, Array.ConvertAll(menu, c => c.Key));
			Assert.Equal(CommandType.Separator, menu[2].CommandType);
			factory.EnableSection(7);
			// Enabling 7 gives a, b, separator, c, separator, d.
			Assert.Equal(6, factory.ProduceMenu().Length);
		}

		[Fact]
		public void FirstAndLastSectionIdsLookupAndDuplicateSection()
		{
			MenuFactory factory = new MenuFactory();
			// On an empty factory the first section gets id 0.
			Assert.Equal(0, factory.AddFirstSection());
			factory.AddSection(5);
			// With sections 0 and 5, the new first id is the lowest less one (-1), and the next
			// last id is the highest plus one (6).
			Assert.Equal(-1, factory.AddFirstSection());
			Assert.Equal(6, factory.AddLastSection());
			UICommand command = new UICommand("key", "Text");
			factory.AddUICommandToSection(5, command);
			// The indexer finds a command by key across all sections and returns null for an
			// unknown key.
			Assert.Same(command, factory["key"]);
			Assert.Null(factory["none"]);
			factory.RemoveMenuFromSection(5, command);
			Assert.Null(factory["key"]);
			Assert.Throws<InvalidOperationException>(() => factory.AddSection(5));
		}
	}
}
