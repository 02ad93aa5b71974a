// Address book of the send pages (Client/Index, Client/SmsClient): lists the user's contacts grouped by letter,
// adds the checked ones to the recipients, and saves and deletes contacts through the Client actions.
var addressBook = (function ()
{
    var box = document.getElementById('addressBook');
    var url = box.getAttribute('data-url');
    var numberField = box.getAttribute('data-number');
    var types = box.getAttribute('data-types').split(',');
    var list = document.getElementById('contactList');
    var form = document.getElementById('contactForm');
    var message = document.getElementById('contactMessage');
    var contacts = {};

    function call(action, data, done)
    {
        ajax.send(url + action, data, function (answer)
        {
            message.textContent = answer.success ? '' : answer.data;
            if (answer.success && answer.data)
            {
                render(answer.data);
            }
            if (answer.success && done)
            {
                done();
            }
        });
    }

    function add(parent, tag, text)
    {
        var element = document.createElement(tag);
        element.textContent = text || '';
        parent.appendChild(element);
        return element;
    }

    function render(groups)
    {
        list.innerHTML = '';
        contacts = {};
        groups.forEach(function (group)
        {
            add(list, 'h4', group.GroupName);
            group.Contacts.forEach(function (contact)
            {
                var key = contact.ContactType + ':' + contact.Id;
                contacts[key] = contact;
                var row = add(list, 'div');
                var label = add(row, 'label');
                var check = add(label, 'input');
                check.type = 'checkbox';
                check.value = key;
                add(label, 'span', ' ' + contact.FullName + ' ' + (contact[numberField] || '') + ' ' + (contact.Company || '') + ' (' + types[contact.ContactType] + ') ');
                if (contact.CanEdit)
                {
                    add(row, 'button', 'Edit').onclick = function () { edit(contact); };
                    add(row, 'button', 'Delete').onclick = function ()
                    {
                        var data = new FormData();
                        data.append('Id', contact.Id);
                        data.append('ContactType', contact.ContactType);
                        call('DeleteRecipient', data);
                    };
                }
            });
        });
    }

    function edit(contact)
    {
        for (var i = 0; i < form.elements.length; i++)
        {
            var field = form.elements[i];
            if (field.name)
            {
                field.value = contact[field.name] == null ? '' : contact[field.name];
            }
        }
    }

    function checkedContacts()
    {
        return Array.prototype.map.call(list.querySelectorAll('input:checked'), function (check) { return contacts[check.value]; });
    }

    function load(hasExchange)
    {
        ajax.send(url + 'GetRecipients' + (hasExchange === undefined ? '' : '?hasExchange=' + hasExchange), null, function (answer) { render(answer.data); });
    }

    form.onsubmit = function (e)
    {
        e.preventDefault();
        call('SaveRecipient', new FormData(form), function () { form.reset(); });
    };

    form.onreset = function ()
    {
        form.elements.Id.value = '';
    };

    document.getElementById('deleteContacts').onclick = function ()
    {
        var data = new FormData();
        data.append('contacts', JSON.stringify(checkedContacts().map(function (c) { return { Id: c.Id, ContactType: c.ContactType }; })));
        call('DeleteRecipients', data);
    };

    ajax.send(url + 'UserHasExchange', null, function (answer) { load(answer.success); });

    return {
        // The checked contacts as "Name <number>", for the To field.
        checkedRecipients: function ()
        {
            return checkedContacts().filter(function (c) { return c[numberField]; })
                .map(function (c) { return c.FullName.trim() + ' <' + c[numberField] + '>'; });
        }
    };
})();
